/*
 * Builds test objects from an XML configuration. LoadTests walks every Services element in the
 * loader's document, lets a new Services object load its own tests, and keeps only groups that
 * produced at least one test, returning the total count. The Get*List methods pick candidate
 * elements beneath a node and pass them to GetTestsList, which asks TestFactory for each element's
 * tests and flattens them into one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using QUADARIO.SystemTest.Advisor.Messages;
using QUADARIO.SystemTest.Advisor.Tests;

namespace QUADARIO.SystemTest.Advisor.Utils
{
    public class ConfigurationReader
    {
        /// <summary>
        /// Used to Load the Test List (Services)
        /// </summary>
        /// <param name="loader"></param>
        /// <param name="testList"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        public static int LoadTests(ConfigurationLoader loader, DisplayableList testList, IConfiguration configuration)
        {
            // A null loader throws before the try block, so unlike later failures it is not logged
            // and swallowed.
            if (loader == null)
                throw new ArgumentNullException("loader");

            var result = 0;

            try
            {
                var doc = loader.ConfigurationFile;
                // Descendants matches Services elements at any depth, not only direct children of
                // the root.
                var servicesList = doc.Descendants(m_strServices);
                var loaded = 0;
                foreach (var item in servicesList)
                {
                    var services = new Services();
                    loaded = services.LoadTests(item, configuration);
                    // Example: two groups yielding 3 and 0 tests give a result of 3, and only the
                    // first group is added to testList, so empty groups never appear.
                    if (loaded != 0)
                    {
                        result += loaded;
                        testList.Add(services);
                    }
                    loaded = 0;
                }
            }
            catch (Exception e)
            {
                // Any exception in the loop is logged as an error and the count gathered so far is
                // returned; groups added before the failure stay in testList.
                CLogger.Instance.LogMessage(e.Message, CLogger.LogLevel.Error);
            }
            return result;
        }

        /// <summary>
        /// return the certificates Test from the configuration file
        /// </summary>
        /// <param name="servicesNode">Servcies node containing all test.</param>
        /// <param name="configuration"></param>        
        /// <returns></returns>
        public static IList<Test> GetCertificateList(XElement servicesNode, IConfiguration configuration)
        {
            IList<Test> testsList = null;

            // A null node gives null, whereas a node with no matching tests gives the empty list
            // from GetTestsList.
            if (servicesNode != null)
            {
                var testsNode = servicesNode.Descendants(m_certificateNode);
                if (testsNode != null)
                {
                    // Descendants() with no name takes every element beneath each CertificateTest
                    // at any depth, so nested children are also passed to TestFactory.
                    var testsTocheck = testsNode.Descendants();
                    testsList = GetTestsList(testsTocheck, configuration);
                }
            }
            return testsList;
        }

        /// <summary>
        /// return the registry Tests from the configuration file
        /// </summary>
        /// <param name="servicesNode"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        public static IList<Test> GetRegistryList(XElement servicesNode, IConfiguration configuration)
        {
            IList<Test> testsList = null;

            if (servicesNode != null)
            {
                var testsNode = servicesNode.Descendants(m_registryTestNode);
                if (testsNode != null)
                {
                    // Only elements named Registry beneath RegistryTest elements become tests;
                    // other children are ignored.
                    var testsTocheck = testsNode.Descendants("Registry");
                    testsList = GetTestsList(testsTocheck, configuration);
                }
            }
            return testsList;
        }

        /// <summary>
        /// return the url tests from the configuration file
        /// </summary>
        /// <param name="testUrlsNode"></param>        
        /// <param name="configuration"></param>
        /// <returns></returns>
        public static IList<Test> GetCommonUrlList(XElement testUrlsNode, IConfiguration configuration)
        {
            IList<Test> testsList = null;

            if (testUrlsNode != null)
            {
                // Every descendant element at any depth is treated as a URL test candidate.
                var testTocheck = testUrlsNode.Descendants();
                testsList = GetTestsList(testTocheck, configuration);
            }

            return testsList;
        }

        private static IList<Test> GetTestsList(IEnumerable<XElement> testsNode, IConfiguration configuration)
        {
            IList<Test> testList = new List<Test>();

            // Null or empty input returns an empty list, never null.
            if (testsNode != null && testsNode.Count() > 0)
            {
                IList<Test> tempTestList = null;
                foreach (var test in testsNode)
                {
                    tempTestList = TestFactory.CreateTest(test, configuration);
                    // A null result from TestFactory is skipped; otherwise every returned test is
                    // appended in document order.
                    if (tempTestList != null)
                    {
                        foreach (var item in tempTestList)
                        {
                            testList.Add(item);
                        }
                    }
                }
            }

            return testList;
        }

        #region Strings
        static string m_strServices = "Services";
        static string m_certificateNode = "CertificateTest";
        static string m_registryTestNode = "RegistryTest";
        #endregion
    }
}
