namespace AlleRel.Common
{
    /// <summary>
    /// Exception type, three kind of exception type is allowed to handle now
    /// </summary>
    public enum ExceptionType
    {
        /// <summary>
        /// Values rise with severity, so numeric comparison orders them.
        /// </summary>
        Info = 0,
        Warn = 1,
        Error = 2
    }    
}
