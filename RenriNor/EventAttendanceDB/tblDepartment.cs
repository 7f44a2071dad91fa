/*
 * Department lookups and writes on a SQLite database from BaseDB.getDefaultConnection, with one
 * short-lived connection per call. Listing and counting build SQL from TBL_NAME, the
 * duplicate-name check counts matches with a parameterised query, and insert and update map
 * clsDepartment objects through Dapper.Contrib. Insert and update do no name check of their own;
 * IsDepartmentExist is the query that does.
 */
using Dapper;
using Dapper.Contrib.Extensions;
using RenriNor.Model;
using System.Collections.Generic;
using System.Data.SQLite;

namespace RenriNor.EventAttendanceDB
{
    public class tblDepartment
    {
        /// <summary>
        /// Table name pasted into the hand-written SQL below; the Dapper.Contrib calls take their
        /// table from the clsDepartment mapping instead.
        /// </summary>
        private static string TBL_NAME = "department";
      
        /// <summary>
        /// Get Department List
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<clsDepartment> getAll()
        {
            var builder = new SqlBuilder();
            var selector = builder.AddTemplate("SELECT * FROM " + TBL_NAME);
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                // The connection is not opened here; Dapper opens a closed connection for the
                // query and, buffering by default, reads all rows before disposal.
                return cnn.Query<clsDepartment>(selector.RawSql, selector.Parameters);
            }
        }

        /// <summary>
        /// Check Department Exists or not
        /// </summary>
        /// <param name="deptName"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool IsDepartmentExist(string deptName, int id)
        {
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                cnn.Open();
                // UPPER on both sides makes the match ignore case, and Id <> @ID leaves out the
                // row being edited: renaming department 5 to "sales" while department 3 is "Sales"
                // counts 1 and returns true, but if only department 5 has that name the count is 0
                // and it returns false.
                var strQuery = "SELECT COUNT(*) FROM " + TBL_NAME + " WHERE UPPER(Name) = UPPER(@DepartmentName) AND Id <> @ID";

                var param = new
                {
                    DepartmentName = deptName,
                    ID = id
                };
                return cnn.ExecuteScalar<long>(strQuery, param) > 0;
            }
        }

        /// <summary>
        /// Count Department List
        /// </summary>
        /// <returns></returns>
        public static long count()
        {
            var builder = new SqlBuilder();
            var selector = builder.AddTemplate("SELECT COUNT(*) FROM " + TBL_NAME);
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                cnn.Open();
                // Number of rows in the department table; 0 when it is empty.
                return cnn.ExecuteScalar<long>(selector.RawSql, selector.Parameters);
            }
        }


        /// <summary>
        /// Insert Department
        /// </summary>
        /// <param name="department"></param>
        /// <returns></returns>
        public static long insert(clsDepartment department)
        {
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                cnn.Open();
                // Returns the new row's key as reported by Dapper.Contrib.
                return cnn.Insert<clsDepartment>(department);
            }
        }

        /// <summary>
        /// Update Department
        /// </summary>
        /// <param name="dept"></param>
        /// <returns></returns>
        public static bool update(clsDepartment dept)
        {
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                cnn.Open();
                // True when Dapper.Contrib updated the row matched by the clsDepartment key.
                return cnn.Update<clsDepartment>(dept);
            }
        }
    }
}
