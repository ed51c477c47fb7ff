using System.Security;

#if SILVERLIGHT
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
#else
using System.Windows;
#endif




namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    class ExcelVersionResult
    {
        public string Value;
        public string ResultId;
        public TestStatus TestStatus;
        public string Description;
        public string Recommendation;
        public string Redefinition;

        public ExcelVersionResult(string resultId, string value, TestStatus testStatus, string description, string recommendation, string redefinition)
        {
           this.Value = value;
           this.TestStatus = testStatus;
            this.ResultId=resultId ;
            this.Description = description;
            this.Recommendation = recommendation;
            this.Redefinition = redefinition;
        }
       
       
    }
}
