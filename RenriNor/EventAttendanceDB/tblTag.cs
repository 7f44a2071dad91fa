/*
 * Reads and writes the tag table through Dapper, and each method gets its own connection from
 * BaseDB. insert and update go through Dapper.Contrib with BaseTag as the mapped type, so the
 * table and columns come from BaseTag even though callers pass clsTag. getAll returns tags in
 * stored order and get returns them sorted by Name. IsTagExist checks for a name clash before a
 * save, getNextRegId works out the next Id, and count gives the total number of rows.
 */
using Dapper;
using Dapper.Contrib.Extensions;
using RenriNor.EventAttendanceDB;
using RenriNor.Model;
using System.Collections.Generic;


namespace RenriNor.EventAttendanceDB
{

    public class tblTag
    {
        private static string TBL_NAME = "tag";

        public static IEnumerable<clsTag> getAll()
        {
            var builder = new SqlBuilder();
            var template = builder.AddTemplate("SELECT * FROM " + TBL_NAME);

            using (var conn = BaseDB.getDefaultConnection())
            {
                // Dapper opens the connection for this query itself, and buffering loads every row
                // before the connection is disposed.
                return conn.Query<clsTag>(template.RawSql, template.Parameters);
            }
        }

        public static bool IsTagExist(string tagName, int id)
        {
            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                // The name match ignores case through UPPER on both sides, and only Active = 1
                // tags are checked. The row whose Id equals id is skipped, so saving an existing
                // tag under its own name does not count as a clash.
                return conn.ExecuteScalar<long>("SELECT * FROM " + TBL_NAME + " WHERE UPPER(Name) = UPPER(@TagName) AND Active = 1  AND Id <> @ID", new { TagName = tagName, ID = id }) > 0;
            }
        }

        public static long insert(clsTag tag)
        {
            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.Insert<BaseTag>(tag);

            }
        }

        public static bool update(clsTag tag)
        {
            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.Update<BaseTag>(tag);
            }
        }

        public static int getNextRegId(int TagId)
        {
            var builder = new SqlBuilder();
            // IFNULL turns the MAX of an empty table into 0, so the first Id is 1. For example,
            // existing Ids 1, 2 and 7 give 8.
            var template = builder.AddTemplate($"SELECT (IFNULL(MAX(Id), 0) + 1) AS NextId FROM " + TBL_NAME + " ");
            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.ExecuteScalar<int>(template.RawSql, template.Parameters);
            }
        }
        public static IEnumerable<clsTag> get()
        {

            var builder = new SqlBuilder();

            var template = builder.AddTemplate("SELECT r.* FROM tag r " +
                                                        "/**where**/ " +
                                                        " ORDER BY r.Name asc ");
            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.Query<clsTag>(template.RawSql, template.Parameters);
            }

        }
        /// <summary>
        /// Counts every row in tag, whatever its Active value.
        /// </summary>
        public static long count()
        {
            var builder = new SqlBuilder();
            var template = builder.AddTemplate("SELECT COUNT(*) FROM tag ");

            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.ExecuteScalar<long>(template.RawSql, template.Parameters);
            }

        }
    }
}
