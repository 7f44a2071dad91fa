using System.Collections.Generic;
using System.Data;
using System.Reflection;

/// <summary>
/// Implementations get the column and parameter lists already built, so they only supply the
/// database-specific insert statement. What the returned int means, and how keyProperties is used,
/// is left to each implementation.
/// </summary>
public interface ISqlAdapter
{
    /// <summary>
    /// Inserts a row into a database, using ONLY the properties defined by the entityToInsert instance.
    /// Note that all the properties/columns are inserted in a single network call.
    /// </summary>
    /// <param name="connection">The connection to use.</param>
    /// <param name="transaction">The transaction to use, if any.</param>
    /// <param name="commandTimeout">The command timeout to use.</param>
    /// <param name="tableName">The table name to insert into.</param>
    /// <param name="columnList">The columns to set with this insert.</param>
    /// <param name="parameterList">The parameters to set for this insert.</param>
    /// <param name="keyProperties">The key columns in this table.</param>
    /// <param name="entityToInsert">The entity to insert.</param>
    int Insert(IDbConnection connection, IDbTransaction transaction, int? commandTimeout, string tableName, string columnList, string parameterList, 
        IEnumerable<PropertyInfo> keyProperties, object entityToInsert);
}
