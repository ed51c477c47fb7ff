/*
 * Streams a test result document through an XSLT stylesheet embedded in the assembly and writes
 * the output to a file. The stylesheet is loaded and compiled again on every call. Any failure
 * along the way, including a missing resource or an unwritable path, is logged and returned as
 * false.
 */
using System;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;

namespace QUADARIO.SystemTest.Utils
{
    public static class XMLTools
    {
        private const string ReportXslt = "QUADARIO.SystemTest.Resources.TestResultReport.xslt";

        /// <summary>
        /// Writes the HTML report of a test result document to the given path; false when it
        /// cannot.
        /// </summary>
        public static bool TransformTestResultToReport(XDocument testResult, string reportPath)
        {
            try
            {
                var transform = new XslCompiledTransform();
                using (var xslt = XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(ReportXslt)))
                {
                    transform.Load(xslt);
                }
                using (var input = testResult.CreateReader())
                using (var output = XmlWriter.Create(reportPath, transform.OutputSettings))
                {
                    transform.Transform(input, output);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Error("XMLTools.TransformTestResultToReport(): cannot write {0}: {1}", reportPath, e.Message);
                return false;
            }
        }
    }
}
