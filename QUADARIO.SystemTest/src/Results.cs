namespace QUADARIO.SystemTest
{
    /// <summary>
    /// Possible Status's for Tests
    /// </summary>
    public enum TestStatus
    {
        /// <summary>
        /// Unknown is the first member, so it is the default value of a new status.
        /// </summary>
        Unknown,
        Info,
        /// <summary>
        /// Members are ordered from neutral through pass to the most severe outcome, Fail being
        /// last.
        /// </summary>
        Pass,
        Warning,
        Alert,
        Fail
    }

    /// <summary>
    /// Possible Data types to display
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// Default is the zero value, used when no display type is chosen.
        /// </summary>
        Default,
        BPS,
        MS,
        Bytes,
        Frequency
    }

    /// <summary>
    /// Result object printed by Test
    /// </summary>
    public class TestResult
    {
        /// <summary>
        /// Result value to be printed
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Test ID printed on (Ex. F00192)
        /// </summary>
        public string ResultID { get; set; }

        /// <summary>
        /// Test Result Status
        /// </summary>
        public TestStatus Status { get; set; }
 
        /// <summary>
        /// Description of Test printed
        /// </summary>
        public string Description { get; set; }
        
        /// <summary>
        /// Recommendation printed on failure
        /// </summary>
        public string Recommendation { get; set; }

        /// <summary>
        /// Regular Constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="resultID"></param>
        /// <param name="status"></param>
        /// <param name="description"></param>
        /// <param name="recommendation"></param>
        public TestResult(string value, string resultID, TestStatus status, string description, string recommendation)
        {
            // Every field is set from the arguments with no checks; nulls are stored as given.
            Value = value;
            ResultID = resultID;
            Status = status;
            Description = description;
            Recommendation = recommendation;
        }
    }

    /// <summary>
    /// Redefined object printed by test
    /// </summary>
    public class ReDefineResult
    {
        /// <summary>
        /// Test ID printed on (Ex. F00192)
        /// </summary>
        public string ResultID { get; set; }

        /// <summary>
        /// Redefined Test ReDefID
        /// </summary>
        public string ReDefID { get; set; }

        /// <summary>
        /// Test result key to be defined
        /// </summary>
        public string ReDefKey { get; set; }

        /// <summary>
        /// Defined value
        /// </summary>
        public string ReDefValue { get; set; }

        /// <summary>
        /// Constructor for Redefining test result value
        /// </summary>
        /// <param name="resultID"></param>
        /// <param name="reDefID"></param>
        /// <param name="reDefKey"></param>
        /// <param name="reDefVal"></param>
        public ReDefineResult(string resultID, string reDefID, string reDefKey, string reDefVal)
        {
            // ResultID names the result being redefined; ReDefKey and ReDefValue are the key and
            // its new value.
            ResultID = resultID;
            ReDefID = reDefID;
            ReDefKey = reDefKey;
            ReDefValue = reDefVal;
        }
    }
}
