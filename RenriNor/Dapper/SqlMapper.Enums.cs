namespace Dapper
{
    /// <summary>
    /// Additional state flags that control command behaviour
    /// </summary>
    [System.Flags]
    public enum CommandFlags
    {
        /// <summary>
        /// No specific behaviour
        /// </summary>
        None = 0,
        /// <summary>
        /// Results will be buffered - this is the default behaviour and
        /// means that the command can be cancelled before it is fully
        /// executed, but means that all results are loaded before the
        /// method returns
        /// </summary>
        Buffered = 1,
        /// <summary>
        /// Results will not be buffered; this means the the underlying
        /// reader must be kept open, but allows for rows to be streamed
        /// directly from the server during execution, rather than
        /// fully buffering at the client
        /// </summary>
        Pipelined = 2,
        /// <summary>
        /// Indicates that the per-command cache should be completely bypassed
        /// </summary>
        NoCache = 4,
    }
}
