namespace EventAttendance
{
    /// <summary>
    /// Message box kinds, cast to int for CustomMessageBox's msgTypeCode: Warning (0) gives the
    /// warning title, length (1) the success title.
    /// </summary>
    public enum eMessageBoxType
    {
        Warning,
        length
    }
}
