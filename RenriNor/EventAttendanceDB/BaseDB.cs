/*
 * Creates SQLite connections from application configuration; each one is returned unopened, so the
 * caller opens it and disposes it.
 */
using System;
using System.Configuration;
using System.Data.SQLite;

namespace RenriNor.EventAttendanceDB
{
    public class BaseDB 
    {

        public static SQLiteConnection getDefaultConnection()
        {            
            return new SQLiteConnection(
                ConfigurationManager.ConnectionStrings["EAPConnectionStr"].ToString());
             
        }

        public static SQLiteConnection getDefaultConnection(string ConnStr)
        {
            string dataFolder = ConfigurationManager.AppSettings["DefaultFolderPath"];
            // Every occurrence of the token is replaced. For example, "Data
            // Source=#DataDirectory#\x.db" gets the configured folder spliced in, while a string
            // without the token passes through unchanged.
            ConnStr = ConnStr.Replace("#DataDirectory#", dataFolder);
            return new SQLiteConnection(ConnStr);

        }
    }
}
