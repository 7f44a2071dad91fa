using System;
using System.Data;

namespace Dapper
{
    /// <summary>
    /// Describes a data reader that wraps another reader together with the command that produced it
    /// </summary>
    public interface IWrappedDataReader : IDataReader, IDisposable, IDataRecord
    {
        /// <summary>
        /// The underlying reader
        /// </summary>
        IDataReader Reader { get; }
        /// <summary>
        /// The command associated with the reader
        /// </summary>
        IDbCommand Command { get; }
    }
}
