/*
 * Bundles one possible test result: value, result id, status and description, as TestResult takes
 * them, plus recommendation and redefinition text, held in public writable fields.
 */
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using Microsoft.Win32;
using QUADARIO.SystemTest.Core.Utils;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    internal class PowerPointVersionResult
    {
        public string Value;
        public string ResultId;
        public TestStatus TestStatus;
        public string Description;
        public string Recommendation;
        public string Redefinition;

        /// <summary>
        /// resultId comes before value, the reverse of TestResult's order; both are strings, so
        /// swapped arguments still compile.
        /// </summary>
        public PowerPointVersionResult(string resultId, string value, TestStatus testStatus, string description, string recommendation, string redefinition)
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
