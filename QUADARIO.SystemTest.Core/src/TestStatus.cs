namespace QUADARIO.SystemTest
{
    public enum TestStatus
    {
        Unknown,

        Info,

        Pass,

        /// <summary>
        /// Passed and Failed are aliases with the same values as Pass and Fail, so they compare
        /// equal.
        /// </summary>
        Passed = Pass,

        Warning,

        Alert,

        Fail,

        Failed = Fail,

        Running,

        PartiallyFail,

        NotTestable,

        Neutral,

        User,

        /// <summary>
        /// Other spellings callers use for the statuses above. Several names share one value, so
        /// ToString of such a value may give any of its names; DeclaredName gives the first.
        /// </summary>
        UNKNOWN = Unknown,
        Inconclusive = Unknown,
        Information = Info,
        Informational = Info,
        info = Info,
        pass_info = Info,
        PASS = Pass,
        PASSED = Pass,
        OK = Pass,
        Ok = Pass,
        ok = Pass,
        Success = Pass,
        Warn = Warning,
        WARN = Warning,
        warning = Warning,
        SetupError = Warning,
        FINISHED_WITH_SUCCESS_EXCEPT_OPTIONALS = Warning,
        ALERT = Alert,
        FAIL = Fail,
        Error = Fail,
        error = Fail,
        Critical = Fail,
        fail_critical = Fail,
        Negative = Fail,
        InitRealtimeFailure = Fail,
        FINISHED_WITH_FAIL = Fail,
        running = Running
    }
}
