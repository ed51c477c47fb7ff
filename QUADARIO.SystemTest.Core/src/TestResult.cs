/*
 * Holds the outcome of one test as plain settable properties: the measured value, a result
 * identifier, a status, and optional description and recommendation texts. Every shorter
 * constructor chains into the five-argument constructor and passes null for whatever it leaves
 * out.
 */
namespace QUADARIO.SystemTest
{
    public class TestResult
    {
        public string Value { get; set; }

        public string ResultID { get; set; }

        public TestStatus Status { get; set; }

        public string Description { get; set; }

        public string Recommendation { get; set; }

        /// <summary>
        /// Both Description and Recommendation end up null.
        /// </summary>
        public TestResult(string value, string resultID, TestStatus status)
            : this(value, resultID, status, null, null)
        {
        }

        /// <summary>
        /// Only Recommendation is left null.
        /// </summary>
        public TestResult(string value, string resultID, TestStatus status, string description)
            : this(value, resultID, status, description, null)
        {
        }

        /// <summary>
        /// The last text is accepted for callers that pass one; no result reads it.
        /// </summary>
        public TestResult(string value, string resultID, TestStatus status, string description, string recommendation, string unused)
            : this(value, resultID, status, description, recommendation)
        {
        }

        /// <summary>
        /// Values are stored as given, with no validation.
        /// </summary>
        public TestResult(string value, string resultID, TestStatus status, string description, string recommendation)
        {
            // The properties stay public and settable, so callers can change any of them after
            // construction.
            this.Value = value;
            this.ResultID = resultID;
            this.Status = status;
            this.Description = description;
            this.Recommendation = recommendation;
        }
    }
}
