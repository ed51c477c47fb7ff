/*
 * Holds one prerequisite check outcome as public, mutable fields, all filled at once by the
 * constructor.
 */
namespace QUADARIO.SystemTest.Tests.Prerequisites
{    
    internal class WordVersionResult
    {
        public string Value;
        public string ResultId;       
        public TestStatus TestStatus;
        public string Description;
        public string Recommendation;
        public string Redefinition;


        /// <summary>
        /// The identifier comes before the value here, unlike the field order, so positional
        /// callers must pass resultId first.
        /// </summary>
        public WordVersionResult(string resultId, string value, TestStatus testStatus, string description, string recommendation, string redefinition)
        {
            Value = value;
            TestStatus = testStatus;
            ResultId = resultId;
            Description = description;
            Recommendation = recommendation;
            Redefinition = redefinition;
        }
    }
}
