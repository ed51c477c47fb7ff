/*
 * Plain data holder with four string properties: rawValue, description, installed and missing.
 */
namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    public class ValidationResult
    {
        public string rawValue { get; set; }
        public string description { get; set; }
        public string installed { get; set; }
        public string missing { get; set; }
    }
}
