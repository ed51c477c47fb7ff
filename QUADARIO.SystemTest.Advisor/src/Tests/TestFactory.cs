/*
 * Turns one XML test-definition element into a list of initialised test objects. CreateTest picks
 * a parser from the element's local name. Each parser reads attributes into an info object, calls
 * Init on a new test with it, and returns a one-item list. The url parser is the exception: it can
 * return one test per URL entry found for the configured data center. Any failure is reported by
 * returning null, usually after a CLogger message, so callers must handle null. XmlParser supplies
 * the defaults for the id and enabled attributes.
 */
namespace QUADARIO.SystemTest.Advisor.Tests
    {

    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using QUADARIO.SystemTest.Advisor.Utils;
    using QUADARIO.SystemTest.Advisor.Messages;


    public static class TestFactory
        {
        #region Constants
        /// <summary>
        /// Assigned to UrlInfo.UserAgent when a url element has no useragent attribute.
        /// </summary>
        private const string DefaultUserAgentConstant = @"Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.1 (KHTML, like Gecko) Chrome/31.0.1.33230 EikonViewer/31.0.1.33230";
        #endregion Constants

        #region Public Methods

        /// <summary>
        /// Name matching is exact and case-sensitive, so "Registry" must be capitalised while the
        /// other three are lower case. Configuration is only passed on to the url parser, and a
        /// null configuration makes that case return null without logging. An unrecognised element
        /// logs a warning and returns null rather than throwing.
        /// </summary>
        public static IList<Test> CreateTest(XElement xmlElement, IConfiguration configuration)
            {
            if (xmlElement == null)
                throw new ArgumentNullException("xmlElement");

            IList<Test> result = null;
            // LocalName drops any namespace, so a namespaced element with a matching local name is
            // still accepted.
            switch (xmlElement.Name.LocalName)
                {
                case "certificate":
                    result = TestFactory.ParseAndCreateCertificateTest(xmlElement);
                    break;
                case "Registry":
                    result = TestFactory.ParseAndCreateRegistryTest(xmlElement);
                    break;
                case "url":
                    result = TestFactory.ParseAndCreateUrlTest(xmlElement, configuration);
                    break;
                case "multicomputer":
                    result = TestFactory.ParseAndCreateMultiComputerTest(xmlElement);
                    break;
                default:
                    CLogger.Instance.LogMessage(string.Format(Messages.Logger_UnableToCreateTestFrom_0_Element, xmlElement.Name.LocalName), CLogger.LogLevel.Warning);
                    break;
                }
            return result;
            }
        #endregion Public Methods

        #region Private Methods

        #region ParseAndCreateMethod

        /// <summary>
        /// The name attribute is required: without it an error is logged and null returned. Prompt
        /// is not part of TestInfo, so it is set on the test object directly after Init.
        /// </summary>
        private static IList<Test> ParseAndCreateMultiComputerTest(XElement urlnode)
            {
            List<Test> List = new List<Test>();
            TestInfo testInfo = new TestInfo();
            if (urlnode.Attribute("name") != null)
                {
                // XmlParser gives 0 when id is absent or not a valid integer, so several tests can
                // share id 0.
                testInfo.Id = XmlParser.ParseIntAttribute(urlnode, "id");
                testInfo.Name = urlnode.Attribute("name").Value;
                // groupId is mandatory, so an element lacking it cannot be parsed and gives null.
                if (urlnode.Attribute("groupId") == null)
                    return null;
                testInfo.GroupId = urlnode.Attribute("groupId").Value;

                if (urlnode.Attribute("groupName") != null)
                    testInfo.GroupName = urlnode.Attribute("groupName").Value;

                // Enabled defaults to true when the attribute is absent; a present value counts as
                // true only if it is "true" in any letter case, so "yes" gives false.
                testInfo.Enabled = XmlParser.ParseBoolAttribute(urlnode, "enabled");
                testInfo.IsHelpAvailable = false;

                MultiComputerTest oMultiComputerTest = new MultiComputerTest();
                oMultiComputerTest.Init(testInfo);
                // When prompt is absent, Prompt keeps whatever value MultiComputerTest starts
                // with.
                if (urlnode.Attribute("prompt") != null)
                    oMultiComputerTest.Prompt = urlnode.Attribute("prompt").Value;

                List.Add(oMultiComputerTest);
                return List;
                }
            else
                {
                CLogger.Instance.LogMessage(Messages.Logger_NameAttributeIsMandatoryInUrlTest, CLogger.LogLevel.Error);
                return null;
                }
            }

        /// <summary>
        /// Parse xml node to create certificate test
        /// </summary>
        /// <param name="xmlCertificate">Xml Node</param>
        /// <returns>List of test</returns>
        private static IList<Test> ParseAndCreateCertificateTest(XElement xmlCertificate)
            {
            // Name is required here too. A missing groupId returns null before any log call, so
            // that failure is silent.
            if (xmlCertificate.Attribute("name") != null)
                {

                CertificateInfo info = new CertificateInfo();
                info.Id = XmlParser.ParseIntAttribute(xmlCertificate, "id");
                info.Name = xmlCertificate.Attribute("name").Value;
                if (xmlCertificate.Attribute("groupId") == null)
                    return null;
                info.GroupId = xmlCertificate.Attribute("groupId").Value;

                if (xmlCertificate.Attribute("groupName") != null)
                    info.GroupName = xmlCertificate.Attribute("groupName").Value;

                // The store name is converted by CertificateInfo.GetCertificateStoreFromName. A
                // missing expectedstore only logs a warning, so the test is still built with
                // ExpectedStore at its default.
                if (xmlCertificate.Attribute("expectedstore") != null)
                    info.ExpectedStore = CertificateInfo.GetCertificateStoreFromName(xmlCertificate.Attribute("expectedstore").Value);
                else
                    CLogger.Instance.LogMessage(Messages.Logger_ExpectedStoreAttributeMissing, CLogger.LogLevel.Warning);

                // A missing description is logged as a warning, but it does not stop the test from
                // being created.
                if (xmlCertificate.Attribute("description") != null)
                    info.DefaultDescription = xmlCertificate.Attribute("description").Value;
                else
                    CLogger.Instance.LogMessage(Messages.Logger_DescriptionAttributeIsMandatory, CLogger.LogLevel.Warning);

                if (xmlCertificate.Attribute("intermediateIssuedBy") != null)
                    info.IntermediateIssuedBy = xmlCertificate.Attribute("intermediateIssuedBy").Value;

                if (xmlCertificate.Attribute("intermediateIssuedTo") != null)
                    info.IntermediateIssuedTo = xmlCertificate.Attribute("intermediateIssuedTo").Value;

                info.Enabled = XmlParser.ParseBoolAttribute(xmlCertificate, "enabled");
                info.IsHelpAvailable = false;

                IList<Test> result = new List<Test>();
                CertificateTest oCertificateTest = new CertificateTest();
                oCertificateTest.Init(info);
                result.Add(oCertificateTest);
                return result;
                }
            else
                {
                CLogger.Instance.LogMessage(Messages.Logger_NameAttributeIsMandatoryInCertificateTest, CLogger.LogLevel.Error);
                return null;
                }
            }

        /// <summary>
        /// Parse xml node to create registry test
        /// </summary>
        /// <param name="xmlRegistry">Xml Node</param>
        /// <returns>List of test</returns>
        private static IList<Test> ParseAndCreateRegistryTest(XElement xmlRegistry)
            {
            // Both name and path must be present. The name attribute becomes InnerName, and the
            // displayed Name comes only from the optional display attribute.
            if ((xmlRegistry.Attribute("name") != null) && (xmlRegistry.Attribute("path") != null))
                {

                RegistryInfo info = new RegistryInfo();
                info.Id = XmlParser.ParseIntAttribute(xmlRegistry, "id");
                info.InnerName = xmlRegistry.Attribute("name").Value;
                info.Path = xmlRegistry.Attribute("path").Value;
                // A missing groupId returns null without a log entry, unlike a missing name or
                // path.
                if (xmlRegistry.Attribute("groupId") == null)
                    return null;
                info.GroupId = xmlRegistry.Attribute("groupId").Value;

                if (xmlRegistry.Attribute("groupName") != null)
                    info.GroupName = xmlRegistry.Attribute("groupName").Value;
                if (xmlRegistry.Attribute("display") != null)
                    info.Name = xmlRegistry.Attribute("display").Value;
                if (xmlRegistry.Attribute("description") != null)
                    info.DefaultDescription = xmlRegistry.Attribute("description").Value;
                if (xmlRegistry.Attribute("value") != null)
                    info.Value = xmlRegistry.Attribute("value").Value;
                if (xmlRegistry.Attribute("compare") != null)
                    info.Compare = xmlRegistry.Attribute("compare").Value;
                // RegType is converted from its text by RegistryInfo.GetTypeFromName, and left
                // unset when type is absent.
                if (xmlRegistry.Attribute("type") != null)
                    info.RegType = RegistryInfo.GetTypeFromName(xmlRegistry.Attribute("type").Value);

                // Set the failed status if specified
                TestStatus statusValue;
                if (xmlRegistry.Attribute("failedstatus") != null)
                    {
                    // A failedstatus value that does not parse is silently ignored, and
                    // FailedStatus keeps its default.
                    if (TestStatus.TryParse(xmlRegistry.Attribute("failedstatus").Value, out statusValue))
                        info.FailedStatus = statusValue;
                    }

                // Set test to be informative only
                info.IsInformative = false;
                string informative;
                bool informativeValue;
                if (xmlRegistry.Attribute("informative") != null)
                    {
                    informative = xmlRegistry.Attribute("informative").Value;
                    // bool.TryParse accepts only "true" or "false", ignoring case and surrounding
                    // spaces. Any other text leaves IsInformative false, which is stricter than
                    // the enabled parsing used below.
                    if (bool.TryParse(informative, out informativeValue))
                        info.IsInformative = informativeValue;
                    }

                // Set the description in case of expected behavior
                if (xmlRegistry.Attribute("expected") != null)
                    {
                    info.ExpectedDescription = xmlRegistry.Attribute("expected").Value;
                    }

                // Set the description if the behavior is unexpected
                if (xmlRegistry.Attribute("unexpected") != null)
                    {
                    info.UnexpectedDescription = xmlRegistry.Attribute("unexpected").Value;
                    }

                // Is the test enabled?
                info.Enabled = XmlParser.ParseBoolAttribute(xmlRegistry, "enabled");
                info.IsHelpAvailable = false;

                // The registry test always yields exactly one test.
                IList<Test> result = new List<Test>();
                RegistryTest oRegistryTest = new RegistryTest();
                oRegistryTest.Init(info);
                result.Add(oRegistryTest);
                return result;

                }
            else
                {
                CLogger.Instance.LogMessage(Messages.Logger_NameAndPathAttributesAreMandatory, CLogger.LogLevel.Error);
                return null;
                }
            }

        /// <summary>
        /// Parse xml node to create url test
        /// </summary>
        /// <param name="urlnode">Xml Node</param>
        /// <param name="configuration">Configuration</param>
        /// <returns>List of test</returns>
        private static IList<Test> ParseAndCreateUrlTest(XElement urlnode, IConfiguration configuration)
            {
            // Null input or configuration returns null without logging, because the data center is
            // needed to pick URLs.
            if (urlnode == null)
                return null;

            if (configuration == null)
                return null;

            var result = new List<Test>();
            var urlInfo = new UrlInfo();

            // The name attribute is mandatory; when it is missing an error is logged and null is
            // returned.
            if (urlnode.Attribute("name") != null)
                {
                urlInfo.Id = XmlParser.ParseIntAttribute(urlnode, "id");

                List<UrlEntry> urlTest = null;

                urlInfo.Name = urlnode.Attribute("name").Value;
                if (urlnode.Attribute("groupId") == null)
                    return null;
                urlInfo.GroupId = urlnode.Attribute("groupId").Value;

                if (urlnode.Attribute("groupName") != null)
                    urlInfo.GroupName = urlnode.Attribute("groupName").Value;

                // Get the data center via configuration
                try
                    {
                    // The element is resolved to URL entries for the configured data center. An
                    // exception from GetUrlFromXml is logged with the test name as prefix and
                    // turns into a null result.
                    urlTest = GetUrlFromXml(urlnode, configuration.DataCenter);

                    if (urlTest == null)
                        return null;
                    }
                catch (Exception ex)
                    {
                    CLogger.Instance.LogMessage(urlInfo.Name + " : " + ex.Message, CLogger.LogLevel.Error);
                    return null;
                    }

                if (urlInfo.Name == null)
                    urlInfo.Name = urlInfo.Url;

                // A missing api attribute gives API.None, which below produces an empty list, not
                // null.
                if (urlnode.Attribute("api") != null)
                    urlInfo.Api = UrlInfo.GetApiFromName(urlnode.Attribute("api").Value);
                else
                    urlInfo.Api = API.None;

                // Get UserAgent if specified
                if (urlnode.Attribute("useragent") != null)
                    urlInfo.UserAgent = urlnode.Attribute("useragent").Value;
                // The default applies both when the attribute is missing and when the assignment
                // above leaves UserAgent null.
                if (urlInfo.UserAgent == null)
                    urlInfo.UserAgent = DefaultUserAgentConstant;

                // Is the test enabled?
                urlInfo.Enabled = XmlParser.ParseBoolAttribute(urlnode, "enabled");
                urlInfo.IsHelpAvailable = false;

                // Get the error codes that should be allowed
                if (urlnode.Attribute("allowederrorcodes") != null)
                    urlInfo.AllowedErrorCodes = urlnode.Attribute("allowederrorcodes").Value;

                // Defines which kind of request send on the url
                if (urlInfo.Api == API.None)
                    CLogger.Instance.LogMessage(Messages.Logger_UnknownApiValueForUrlTest, CLogger.LogLevel.Error);
                else
                    {
                    // The base name is kept because urlInfo.Name is overwritten on each pass. For
                    // example, base "Quotes" with entries for server "A" and no server gives
                    // "Quotes (A)" and "Quotes".
                    string urlTestName = urlInfo.Name;
                    foreach (var entry in urlTest)
                        {
                        // The same UrlInfo instance is passed to every Init call, with only Url
                        // and Name changed between calls. Zero matching entries leaves the list
                        // empty.
                        urlInfo.Url = entry.Url;
                        // if Server is empty, don't use brackets
                        if (string.IsNullOrEmpty(entry.Server))
                            urlInfo.Name = urlTestName;
                        else
                            urlInfo.Name = string.Format("{0} ({1})", urlTestName, entry.Server);

                        var oUrlTest = new UrlTest();
                        oUrlTest.Init(urlInfo);

                        result.Add(oUrlTest);
                        }
                    }
                return result;
                }
            else
                {
                CLogger.Instance.LogMessage(Messages.Logger_NameAttributeIsMandatoryInUrlTest, CLogger.LogLevel.Error);
                return null;
                }
            }

        /// <summary>
        /// One URL to test, plus an optional server label used in the test name. Server stays null
        /// when the URL comes from the value attribute or the UrlValue element has no Server
        /// attribute.
        /// </summary>
        private class UrlEntry
            {
            public string Url;
            public string Server;
            }

        /// <summary>
        /// A value attribute wins outright: it yields one entry with no server, and UrlValue
        /// children are ignored. Otherwise UrlValue elements at any depth are searched, and
        /// matching ones are returned in document order. No match gives an empty list, not an
        /// exception.
        /// </summary>
        private static List<UrlEntry> GetUrlFromXml(XElement urlnode, string dataCenter)
            {
            var result = new List<UrlEntry>();
            //First, search under value attribute. If exist, use this value, don't search anything more
            if (urlnode.Attribute("value") != null)
                {
                result.Add(new UrlEntry() { Url = urlnode.Attribute("value").Value });
                return result;
                }
            // Multiple test may exist for one topic, so search every Xml description
            var lUrlNodes = urlnode.Descendants("UrlValue");
            if (lUrlNodes != null)
                {
                // Find explicit "DataCenter" attribute for the target data center
                foreach (var UrlNode in lUrlNodes)
                    if (UrlNode.Attribute("DataCenter") != null)
                        if (UrlNode.Attribute("DataCenter").Value == dataCenter)
                            if (UrlNode.Value != null)
                                {
                                UrlEntry newEntry = new UrlEntry();
                                newEntry.Url = UrlNode.Value;

                                // Attribute "Server" is optional
                                var serverAttribute = UrlNode.Attribute("Server");
                                if (serverAttribute != null)
                                    newEntry.Server = serverAttribute.Value;
                                result.Add(newEntry);
                                }
                            else
                                throw new Exception(Messages.Exception_DataCenterFoundButUrlNotFound);
                }
            else
                throw new Exception(Messages.Exception_UrlValueNodeMissing);
            return result;
            }

        #endregion ParseAndCreateMethod


        #endregion Private Methods
        }
    }
