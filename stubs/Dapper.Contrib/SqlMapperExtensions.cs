// Stand-in for the Dapper.Contrib package (not served here): only the members this project calls,
// [Table], Insert<T> and Update<T>, written for SQLite. It compiles into RenriNor, where the
// package's ISqlAdapter interface lives.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Dapper;

namespace Dapper.Contrib.Extensions
{
    /// <summary>
    /// Names the table a model class is stored in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string tableName)
        {
            Name = tableName;
        }

        public string Name { get; set; }
    }

    public static class SqlMapperExtensions
    {
        private static readonly ISqlAdapter Adapter = new SQLiteAdapter();

        /// <summary>
        /// Inserts T's own properties, all but the key, as one row. The new id is written back
        /// into the entity's key property (named Id) and returned.
        /// </summary>
        public static long Insert<T>(this IDbConnection connection, T entityToInsert, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            var keys = KeyProperties(typeof(T));
            var columns = ColumnProperties(typeof(T)).Except(keys).Select(p => p.Name).ToList();
            return Adapter.Insert(connection, transaction, commandTimeout, GetTableName(typeof(T)),
                string.Join(", ", columns.Select(c => "[" + c + "]")),
                string.Join(", ", columns.Select(c => "@" + c)), keys, entityToInsert);
        }

        /// <summary>
        /// Writes every non-key property of T to the row with the entity's key; true when a row
        /// changed.
        /// </summary>
        public static bool Update<T>(this IDbConnection connection, T entityToUpdate, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            var keys = KeyProperties(typeof(T));
            if (keys.Count == 0)
                throw new ArgumentException("Entity must have a key property named Id");
            var columns = ColumnProperties(typeof(T)).Except(keys);
            var sql = "UPDATE " + GetTableName(typeof(T)) + " SET " +
                      string.Join(", ", columns.Select(p => "[" + p.Name + "] = @" + p.Name)) +
                      " WHERE " + string.Join(" AND ", keys.Select(p => "[" + p.Name + "] = @" + p.Name));
            return connection.Execute(sql, ColumnValues(entityToUpdate, ColumnProperties(typeof(T)).Select(p => p.Name)), transaction, commandTimeout) > 0;
        }

        private static List<PropertyInfo> ColumnProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                       .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                       .ToList();
        }

        /// <summary>
        /// The named properties' values only, so that members of a subclass (which may not even
        /// load, such as a WPF image) are never inspected.
        /// </summary>
        internal static DynamicParameters ColumnValues(object entity, IEnumerable<string> names)
        {
            var parameters = new DynamicParameters();
            foreach (var name in names)
                parameters.Add(name, entity.GetType().GetProperty(name).GetValue(entity, null));
            return parameters;
        }

        private static List<PropertyInfo> KeyProperties(Type type)
        {
            return ColumnProperties(type).Where(p => string.Equals(p.Name, "id", StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// Any attribute named TableAttribute with a Name gives the table; otherwise the class
        /// name is used.
        /// </summary>
        private static string GetTableName(Type type)
        {
            var attribute = type.GetCustomAttributes(true).FirstOrDefault(a => a.GetType().Name == "TableAttribute");
            var name = attribute?.GetType().GetProperty("Name")?.GetValue(attribute) as string;
            return string.IsNullOrEmpty(name) ? type.Name : name;
        }
    }

    /// <summary>
    /// SQLite's insert: the row, then last_insert_rowid() written into the key.
    /// </summary>
    public class SQLiteAdapter : ISqlAdapter
    {
        public int Insert(IDbConnection connection, IDbTransaction transaction, int? commandTimeout, string tableName, string columnList, string parameterList,
            IEnumerable<PropertyInfo> keyProperties, object entityToInsert)
        {
            var sql = "INSERT INTO " + tableName + " (" + columnList + ") VALUES (" + parameterList + "); SELECT last_insert_rowid();";
            var names = parameterList.Split(',').Select(p => p.Trim().TrimStart('@'));
            var id = connection.ExecuteScalar<long>(sql, SqlMapperExtensions.ColumnValues(entityToInsert, names), transaction, commandTimeout);
            var key = keyProperties.FirstOrDefault();
            if (key != null)
                key.SetValue(entityToInsert, Convert.ChangeType(id, Nullable.GetUnderlyingType(key.PropertyType) ?? key.PropertyType), null);
            return (int)id;
        }
    }
}
