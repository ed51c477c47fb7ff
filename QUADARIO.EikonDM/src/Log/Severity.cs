namespace QUADARIO.EikonDM.Log
{
    /// <summary>
    /// Severity of the log message.
    /// </summary>
    public enum Severity
    {
        /// <summary>
        /// Values rise with verbosity; SevFirst and SevLast mark the range for loops and bounds
        /// checks.
        /// </summary>
        SevNone = 0,
        SevError = 1,
        SevWarning = 2,
        SevInformation = 3,
        SevTrace = 4,
        SevFuncTrace = 5,

        // Aliases
        SevFirst = SevNone,
        SevLast = SevFuncTrace,
        SevMaximum = SevFuncTrace
    }


}
