/*
 * Checks that XMLTools.TransformTestResultToReport turns a result document into an HTML file. The
 * result holds one test group and one test case that refers to the group by its id, all in one
 * namespace. The report must show the group's text as a heading, and the case's title and validity
 * as table cells.
 */
using System;
using System.IO;
using System.Xml.Linq;
using QUADARIO.SystemTest.Utils;
using Xunit;

namespace EikonDM.Tests.SystemTestEngine
{
    public class ReportTests
    {
        [Fact]
        public void ReportIsTheHtmlOfTheResults()
        {
            XNamespace r = "http://rst.example/rst";
            // The case's group element carries the same id as the group's id attribute; that is
            // what ties the case to the Product group.
            var result = new XDocument(new XElement(r + "rstResult",
                new XElement(r + "testGroups", new XElement(r + "testGroup", "Product", new XAttribute("id", "#group.information.rde"))),
                new XElement(r + "testCases", new XElement(r + "testCase", new XElement(r + "title", "Process information"),
                    new XElement(r + "valid", "pass"), new XElement(r + "group", "#group.information.rde")))));
            // Unique file name per run; finally deletes it.
            string report = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N") + ".html");
            try
            {
                Assert.True(XMLTools.TransformTestResultToReport(result, report));

                string html = File.ReadAllText(report);
                Assert.Contains("<h2>Product</h2>", html);
                Assert.Contains("<td>pass</td>", html);
                Assert.Contains("<td>Process information</td>", html);
            }
            finally
            {
                File.Delete(report);
            }
        }
    }
}
