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
        /// Values are stored as given, with no validation.
        /// </summary>
        public TestResult(string value, string resultID, TestStatus status, string description, string recommendation)
        {
            this.Value = value;
            this.ResultID = resultID;
            this.Status = status;
            this.Description = description;
            this.Recommendation = recommendation;
        }
    }
}
