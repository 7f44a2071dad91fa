/*
 * Static data-access helpers for the userInfo table and for clearing event data; each method opens
 * its own connection from BaseDB, runs one Dapper command, and disposes the connection on return.
 * Whole user records are inserted and updated through Dapper.Contrib as BaseUserInfo, while
 * serial-key writes, the existence check, login checks and the first-record read use written SQL
 * with named parameters. A login is valid when at least one row matches both user name and
 * password.
 */
using Dapper;
using Dapper.Contrib.Extensions;
using RenriNor.Model;
using System;
using System.Linq;

namespace RenriNor.EventAttendanceDB
{
    public class ApplicationSetup
    {
        private static string Tbl_UserInfo = "userInfo";

        public static Int64 insert(clsUserInfo userInfo)
        {
            using (var _conn = BaseDB.getDefaultConnection())
            {
                _conn.Open();
                // The BaseUserInfo type argument makes Contrib map the table and key from that
                // type rather than from clsUserInfo; the returned value is the new row's id as
                // Contrib reports it.
                return _conn.Insert<BaseUserInfo>(userInfo);
            }
        }

        public static void insertSerialKey(string  serialKey)
        {
            using (var _conn = BaseDB.getDefaultConnection())
            {
                _conn.Open();
                _conn.Execute("Insert into " + Tbl_UserInfo + "(UserKey) VALUES(@SerialKey) ", new { SerialKey = serialKey });
            }
        }

        public static bool update(clsUserInfo userInfo)
        {
            using (var _conn = BaseDB.getDefaultConnection())
            {
                _conn.Open();
                // Contrib matches the row by the key properties of BaseUserInfo and returns true
                // when it updated a row.
                return _conn.Update<BaseUserInfo>(userInfo);
            }
        }

        public static void updateSerialKey(string serialKey)
        {
            using (var _conn = BaseDB.getDefaultConnection())
            {
                _conn.Open();
                // There is no WHERE clause, so the key is written to every row in the table.
                _conn.Execute("Update " + Tbl_UserInfo + " SET UserKey = @SerialKey ", new { SerialKey = serialKey });
            }
        }

        public static bool isAnyKeyExist()
        {
            using (var _conn = BaseDB.getDefaultConnection())
            {
                _conn.Open();
                // COUNT(*) is read as Int64, so this is true as soon as the table holds any row.
                return _conn.ExecuteScalar<Int64>("SELECT COUNT(*) FROM " + Tbl_UserInfo) > 0;
            }
        }

        public static clsUserInfo getFirstRecord()
        {
            var sql = new SqlBuilder();
            // LIMIT 1 keeps one row; when the table is empty, FirstOrDefault returns null.
            var builder = sql.AddTemplate("SELECT * FROM " + Tbl_UserInfo + " LIMIT 1");
            using (var _conn = BaseDB.getDefaultConnection())
            {
                _conn.Open();
                return _conn.Query<clsUserInfo>(builder.RawSql,
                    builder.Parameters).FirstOrDefault();
            }
        }

        public static bool IsValidUserLogin(String userName, String password)
        {
            using (var _conn = BaseDB.getDefaultConnection())
            {
                _conn.Open();
                return _conn.ExecuteScalar<Int64>("SELECT COUNT(*) FROM " + Tbl_UserInfo + " WHERE UserName = @UserName AND Password = @Password", new { UserName= userName, Password= password }) > 0;
            }
        }

        public static bool IsValidUserLogin(String ConnStr, String userName, String password)
        {
            // Same check as the overload above, except that ConnStr is passed to
            // BaseDB.getDefaultConnection.
            using (var _conn = BaseDB.getDefaultConnection(ConnStr))
            {
                _conn.Open();
                return _conn.ExecuteScalar<Int64>("SELECT COUNT(*) FROM " + Tbl_UserInfo + " WHERE UserName = @UserName AND Password = @Password", new { UserName = userName, Password = password }) > 0;
            }
        }

        public static bool resetAllApplicationData()
        {
            // The statements run in the order written, clearing link tables such as eventTag and
            // attendeeTag before event, attendee and tag.
            String SQL = @"DELETE FROM eventAttendance;
                                DELETE FROM eventSchedule;
                                DELETE FROM eventTag;
                                DELETE FROM event;
                                DELETE FROM attendeeTag;
                                DELETE FROM attendee;
                                DELETE FROM tag;
                                DELETE FROM department;";
            using (var _conn = BaseDB.getDefaultConnection())
            {
                _conn.Open();
                // True only when the affected-row count that Execute reports is above zero, so an
                // already empty database gives false.
                return _conn.Execute(SQL) > 0;
            }
        }
    }
}
