namespace QUADARIO.SystemTest
{
    public enum TestStatus
    {
        Unknown,

        Info,

        Pass,

        /// <summary>
        /// Passed and Failed are aliases with the same values as Pass and Fail, so they compare
        /// equal and ToString prints the first declared name.
        /// </summary>
        Passed = Pass,

        Warning,

        Alert,

        Fail,

        Failed = Fail,

        Running,

        PartiallyFail,

        NotTestable
    }
}
