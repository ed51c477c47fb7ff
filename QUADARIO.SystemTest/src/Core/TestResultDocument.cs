/*
 * Builds an XML test-result document in memory from a DisplayableList: a root rstResult element,
 * header elements taken from an IDocumentDataProvider, a testGroups list and a testCases list of
 * reported tests. The two list-taking constructors run Generate at once. Generate writes the
 * header, then the test cases, and only then moves every element without a namespace into
 * DefaultXmlns, so elements added later need that step again, as AppendTestCase does. A document
 * can also be loaded through Initial, then queried, extended, turned into a string or saved as
 * UTF-8 without a byte order mark. _xml and _xmlRoot are the shared state, and each header build
 * replaces both.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using QUADARIO.SystemTest;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Core
{
    /// <summary>
    /// Class representation of an XML document for the System Tester applicaiton test results.
    /// Such an XML document can be used either to display in IE browser, or to exchange between different tools for more purpose.
    /// </summary>
    public class TestResultDocument
    {
        #region Xml default namespaces and tag names

        /// <summary>
        /// Namespace given to every element that has none whenever SetDefaultXmlNamespace runs;
        /// lookups in AppendTestCase and IsTestCaseContained must prefix element names with it.
        /// </summary>
        private const string DefaultXmlns = "http://rst.example/rst";

        private const string XmlAttributeLang = "lang";

        /// <summary>
        /// Local name of the root; IsXmlRstResultFile compares against it and ignores the
        /// namespace.
        /// </summary>
        private const string XmlRootElementName = "rstResult";

        // RST's standard tags
        private const string XmlClientElementName = "client";
        private const string XmlClientAttributeNameName = "name";
        private const string XmlClientAttributeVersionName = "version";
        private const string XmlProductElementName = "product";
        private const string XmlProductAttributeNameName = "name";
        private const string XmlProductAttributeVersionName = "version";
        private const string XmlMachineIdElementName = "machineID";
        private const string XmlRunningModeElementName = "runningMode";
        private const string XmlHasResultValueElementName = "hasResultValue";
        private const string XmlLocalDateTimeElementName = "localDateTime";
        private const string XmlRequestXmlStringElementName = "requestXMLString";
        private const string XmlHomeSiteElementName = "homeSite";
        private const string XmlAllTestGroupsElementName = "testGroups";
        private const string XmlTestGroupElementName = "testGroup";
        private const string XmlTestGroupAttributeIdName = "id";

        private const string XmlAllTestCasesElementName = "testCases";
        private const string XmlTestCaseElementName = "testCase";
        private const string XmlTestCaseAttributeIdName = "id";
        private const string XmlTestCaseAttributeTypeName = "type";
        private const string XmlTestCaseTitleName = "title";
        private const string XmlTestCaseValidityName = "valid";
        private const string XmlTestCaseValueName = "value";
        private const string XmlTestCaseDescriptionName = "description";
        private const string XmlTestCaseRecommendationName = "recommendation";
        private const string XmlTestCaseRphUrlName = "rphURL";
        private const string XmlTestCaseGroupName = "group";
        #endregion

        #region Fields

        /// <summary>
        /// Source of the groups, subgroups and tests; it is read only while generating.
        /// </summary>
        private readonly DisplayableList _testList;

        /// <summary>
        /// _xml is the whole document and _xmlRoot is its root element; both are replaced each time
        /// GenerateTestHeader runs.
        /// </summary>
        private XDocument _xml;
        private XElement _xmlRoot;

        /// <summary>
        /// Supplies the header values that AddExtraInfo looks up by key.
        /// </summary>
        private readonly IDocumentDataProvider _dataProvider;
        #endregion

        #region Properties

        public XDocument Xml
        {
            get { return _xml; }
        }

        #endregion

        /// <summary>
        /// Builds the full document immediately with the default DocumentDataProvider; isAutoMode
        /// only decides runningMode when the provider gives no value.
        /// </summary>
        public TestResultDocument(DisplayableList testList, bool isAutoMode = false)
        {
            Logger.Trace("Set testList object.");
            _testList = testList;
            _dataProvider = new DocumentDataProvider();
            Logger.Trace("Performing generate().");
            Generate(isAutoMode);
        }

        // This to use for unit test only, so set isAutoMode flag to default (false).
        public TestResultDocument(DisplayableList testList, IDocumentDataProvider dataProvider, bool isAutoMode = false)
        {
            Logger.Trace("Set testList object.");
            _testList = testList;
            _dataProvider = dataProvider;
            Logger.Trace("Performing generate().");
            Generate(isAutoMode);
        }

        /// <summary>
        /// Leaves _xml and _xmlRoot null, so ToString returns an empty string and
        /// IsXmlRstResultFile returns false until Initial loads a file.
        /// </summary>
        public TestResultDocument()
        {
        }


        /// <summary>
        /// Only _xml is set from the file; _xmlRoot, _testList and _dataProvider are not, so
        /// methods that read those need a generated document.
        /// </summary>
        public void Initial(string xmlFile)
        {
            _xml = XDocument.Load(xmlFile);
        }

        #region Methods

        /// <summary>
        /// XDocument.ToString omits the declaration, so this returns the elements only; it returns
        /// an empty string when nothing has been generated or loaded.
        /// </summary>
        public override string ToString()
        {
            if (_xml == null)
            {
                return string.Empty;
            }

            return _xml.ToString();
        }

        public string ToStringWithDeclaration()
        {
            if (_xml == null)
            {
                return string.Empty;
            }

            // The declaration text is prepended with no line break between it and the root; if the
            // document has no declaration, concatenating null adds nothing and only the element
            // text is returned.
            return _xml.Declaration + _xml.ToString();
        }

        public void SaveAsXml(string fullFilePath)
        {
            // UTF8Encoding(false) writes no byte order mark, and an existing file at fullFilePath
            // is overwritten; _xml must already be set by a constructor or by Initial.
            using (var writer = new XmlTextWriter(fullFilePath, new UTF8Encoding(false)))
            {
                _xml.Save(writer);
            }
        }

        /// <summary>
        /// Sets the text of the root's refID descendant when it is empty. When the lookup throws, a
        /// new refID element is added under the root; Single throws if there is no descendant named
        /// refID in no namespace, or if there is more than one. A refID that already has text is
        /// left unchanged. Afterwards, namespace declaration attributes are removed from every
        /// descendant of the root, but not from the root itself.
        /// </summary>
        public void AddTestIdToXml(string refId)
        {
            try
            {
                if (_xmlRoot.Descendants().Single(x => x.Name == "refID").Value.Equals("")
                    || _xmlRoot.Descendants().Single(x => x.Name == "refID").Value.Equals(null))
                {
                    _xmlRoot.Descendants().Single(x => x.Name == "refID").SetValue(refId);
                }
            }
            catch (Exception)
            {
                _xmlRoot.Add(new XElement("refID", refId));
            }

            _xmlRoot.Descendants().Attributes().Where(x => x.IsNamespaceDeclaration).Remove();
        }

        #endregion

        #region Generate Results

        /// <summary>
        /// Order matters: the header and groups come first, the test cases second, and the
        /// namespace is applied last so that it reaches every element added before it.
        /// </summary>
        private void Generate(bool isAutoMode = false)
        {
            Logger.Enter("TestResultDocument.Generate(): TestResultDocument.Generate()");

            GenerateTestHeader(isAutoMode);

            Logger.Trace("TestResultDocument.Generate(): Performing GenerateAllTestCases().");
            XElement allTestCasesEl = GenerateAllTestCases();
            if (allTestCasesEl == null)
            {
                Logger.Warning("TestResultDocument.Generate(): <{0} /> failed.", XmlAllTestCasesElementName);
            }
            else
            {
                _xmlRoot.Add(allTestCasesEl);
            }

            Logger.Trace("TestResultDocument.Generate(): Performing SetDefaultXmlNamespace().");
            // Add the default xmlns to all tags.
            _xmlRoot.SetDefaultXmlNamespace(DefaultXmlns);

            Logger.Leave();
        }

        /// <summary>
        /// Starts a new document with a UTF-8 declaration, replacing any earlier _xml and _xmlRoot,
        /// then adds the header elements and the testGroups element in that order; no namespace is
        /// applied here.
        /// </summary>
        private void GenerateTestHeader(bool isAutoMode)
        {
            // Intialize all local variables.
            _xml = new XDocument(new XDeclaration("1.0", "utf-8", null));
            _xmlRoot = GenerateRoot();
            _xml.Add(_xmlRoot);


            #region Add header elements <client>, <product>, <machineID>, ...
            Logger.Trace("Performing AddExtraInfo().");
            AddExtraInfo(_xmlRoot, isAutoMode);
            #endregion

            Logger.Trace("Performing GenerateAllTestGroups().");
            XElement allTestGroupsEl = GenerateAllTestGroups();
            if (allTestGroupsEl == null)
            {
                Logger.Warning("Generate <{0} /> failed.", XmlAllTestGroupsElementName);
                return;
            }
            _xmlRoot.Add(allTestGroupsEl);

        }

        /// <summary>
        /// Rebuilds the header into a fresh document, adds an empty testCases element, applies the
        /// namespace and saves the result to watchDogFileName, replacing the document this object
        /// holds. Any exception, from the data provider, the header build or the file write, is
        /// logged and yields null instead of the document; by then _xml may already have been
        /// replaced.
        /// </summary>
        public XDocument GenerateWatchDogFile(string watchDogFileName, bool isAutoMode = false)
        {
            try
            {
                GenerateTestHeader(isAutoMode);
                _xmlRoot.Add(GenerateTestCaseElement());
                _xmlRoot.SetDefaultXmlNamespace(DefaultXmlns);
                using (var writer = new XmlTextWriter(watchDogFileName, new UTF8Encoding(false)))
                {
                    _xml.Save(writer);
                }
            }
            catch (Exception ex)
            {
                Logger.Warning("TestResultDocument.GenerateWatchDogFile(): Cannot generate file {0}. exception [{1}]", watchDogFileName, ex.Message);

                return null;
            }

            return _xml;
        }

        public string GetTestResultNameSpace()
        {
            return DefaultXmlns;
        }

        public string GetAllTestCasesElementName()
        {
            return XmlAllTestCasesElementName;
        }

        private XElement GenerateRoot()
        {
            return new XElement(XmlRootElementName);
        }

        /// <summary>
        /// True only when a document is present and its root's local name is rstResult; the
        /// namespace is not checked, so a root in any namespace passes.
        /// </summary>
        public bool IsXmlRstResultFile()
        {
            try
            {
                if (_xml == null)
                {
                    return false;
                }

                if (_xml.Root == null)
                {
                    return false;
                }

                var rootName = _xml.Root.Name.LocalName;
                if (string.IsNullOrEmpty(rootName))
                {
                    return false;
                }

                if (rootName != XmlRootElementName)
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds the header children in a fixed order: client, product, machineID, runningMode,
        /// hasResultValue, localDateTime, requestXMLString and, when the proxy reports a data
        /// center, homeSite. Values come from the data provider by key, except the machine id and
        /// the local clock.
        /// </summary>
        private void AddExtraInfo(XElement root, bool isAutoMode = false)
        {
            // Add RST info
            root.Add(new XElement(XmlClientElementName,
                new XAttribute(XmlClientAttributeNameName, "RST"),
                new XAttribute(XmlClientAttributeVersionName, _dataProvider.GetData("SYSTEMTEST.VERSION"))
                ));

            // Add product info
            root.Add(new XElement(XmlProductElementName,
                new XAttribute(XmlProductAttributeNameName, _dataProvider.GetData("PRODUCT.NAME")),
                new XAttribute(XmlProductAttributeVersionName, _dataProvider.GetData("PRODUCT.VERSION"))
                ));

            // Add machine id
            try
            {
                // If reading the machine id throws, the element is still written with the text
                // n/a, so the header keeps the same children.
                root.Add(new XElement(XmlMachineIdElementName, ComputerInfoUtils.GetMachineId()));
            }
            catch (Exception)
            {
                root.Add(new XElement(XmlMachineIdElementName, "n/a"));
            }

            #region Add running mode info

            string runningMode = _dataProvider.GetData("SYSTEMTEST.RUNNINGMODE");
            // A non-blank provider value is written as is and overrides isAutoMode; the flag
            // chooses auto or manual only when that value is null, empty or whitespace.
            if (string.IsNullOrWhiteSpace(runningMode))
            {
                // Not check X-Arg
                if (isAutoMode)
                {
                    // running as Auto mode
                    root.Add(new XElement(XmlRunningModeElementName, "auto"));
                }
                else
                {
                    // running as Manual mode
                    root.Add(new XElement(XmlRunningModeElementName, "manual"));
                }
            }
            else
            {
                // Found X-Arg for running mode
                root.Add(new XElement(XmlRunningModeElementName, runningMode));
            }
            #endregion


            // Add hasResult info.
            root.Add(new XElement(XmlHasResultValueElementName, "true"));

            // Add localDateTime info.
            root.Add(new XElement(XmlLocalDateTimeElementName, DateTime.Now.ToString(@"yyyy\-MM\-dd\THH\:mm\:sszzz")));

            // Add requestXMLString info.
            root.Add(new XElement(XmlRequestXmlStringElementName, "Not Implemented Yet"));

            // Add homeSite info
            if (!string.IsNullOrEmpty(SystemTestProxy.Instance.DataCenter))
            {
                // Written only when SystemTestProxy.Instance.DataCenter is non-empty, but its text
                // is taken from the data provider under EIKON.DATACENTER.
                root.Add(new XElement(XmlHomeSiteElementName, _dataProvider.GetData("EIKON.DATACENTER")));
            }
        }

        /// <summary>
        /// Lists every Group in the test list first and every SubGroup after it, so output order
        /// follows type before list position; an empty list yields an empty testGroups element.
        /// </summary>
        private XElement GenerateAllTestGroups()
        {
            var allTestGroupsEle = new XElement(XmlAllTestGroupsElementName);
            foreach (var group in _testList.OfType<Groups.Group>())
            {
                allTestGroupsEle.Add(GenerateTestGroup(group.Id, group.Title));
            }

            foreach (var subGroup in _testList.OfType<SubGroups.SubGroup>())
            {
                allTestGroupsEle.Add(GenerateTestGroup(subGroup.Id, subGroup.Title));
            }

            return allTestGroupsEle;
        }

        /// <summary>
        /// The group title becomes the element text and the id becomes an attribute, alongside the
        /// current lang attribute.
        /// </summary>
        private XElement GenerateTestGroup(string id, string name)
        {
            return new XElement(XmlTestGroupElementName, name, 
                new XAttribute(XmlTestGroupAttributeIdName, id),
                GenerateCurrentLangAttribute());
        }


        /// <summary>
        /// Adds only tests whose IsIncludeInReport is true and returns an empty testCases element
        /// when none qualify.
        /// </summary>
        private XElement GenerateAllTestCases()
        {
            var allTestCasesEle = new XElement(XmlAllTestCasesElementName);
            foreach (var test in _testList.OfType<Test>())
            {
                if (test.IsIncludeInReport)
                {
                    allTestCasesEle.Add(GenerateTestCase(test));
                }
            }
            return allTestCasesEle;
        }

        #endregion
        /// <summary>
        /// Finds the first testCases element by its namespaced name, so it finds one only after the
        /// namespace has been applied; when none is found, the test is silently not added. The
        /// namespace is reapplied to the whole document because the new element is created without
        /// one.
        /// </summary>
        public void AppendTestCase(Test test)
        {
            XNamespace xmlns = DefaultXmlns;
            XElement element = (from el in _xml.Descendants(xmlns + XmlAllTestCasesElementName)
                                select el).FirstOrDefault();

            if (element != null)
            {
                element.Add(GenerateTestCase(test));
                _xml.Root.SetDefaultXmlNamespace(xmlns);
            }
        }

        /// <summary>
        /// Builds the expected id as #test. followed by TestId, so TestId 42 gives #test.42, and
        /// compares it with the id attribute of each namespaced testCase element. An element
        /// matches only when its id, written from xmlID by GenerateTestCase, equals this built
        /// string.
        /// </summary>
        public bool IsTestCaseContained(Test test)
        {
            XNamespace xmlns = DefaultXmlns;
            string testId = "#test." + test.TestId;

            var testCaseList = _xml.Descendants(xmlns + XmlTestCaseElementName).Where(testCase => testCase.Attribute("id").Value == testId);

            if (testCaseList.Any())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns an empty testCases element in no namespace; the caller applies the namespace
        /// afterwards.
        /// </summary>
        public XElement GenerateTestCaseElement()
        {
            return new XElement(XmlAllTestCasesElementName);
        }

        /// <summary>
        /// Builds one testCase element with its children in a fixed order: title, valid, value,
        /// description, recommendation, rphURL and group. type is always normal, valid is the
        /// status's declared name in lower case, and the translatable texts carry the current lang
        /// attribute. All names stay unnamespaced until SetDefaultXmlNamespace runs.
        /// </summary>
        public XElement GenerateTestCase(Test test)
        {
            var testCaseEle = new XElement(XmlTestCaseElementName
                , new XAttribute(XmlTestCaseAttributeIdName, test.xmlID)
                , new XAttribute(XmlTestCaseAttributeTypeName, "normal")
                , new XElement(XmlTestCaseTitleName, test.Title, GenerateCurrentLangAttribute())
                , new XElement(XmlTestCaseValidityName, test.Status.DeclaredName().ToLower())
                , new XElement(XmlTestCaseValueName, test.RawValue)
                , new XElement(XmlTestCaseDescriptionName, test.Description, GenerateCurrentLangAttribute())
                , new XElement(XmlTestCaseRecommendationName, test.Recommendation, GenerateCurrentLangAttribute())
                , new XElement(XmlTestCaseRphUrlName, test.RphUrl)
                , new XElement(XmlTestCaseGroupName, test.GroupId)
                );

            return testCaseEle;
        }

        /// <summary>
        /// Uses the two-letter ISO language of the Messages culture, so fr-FR gives fr, and falls
        /// back to en when no culture is set.
        /// </summary>
        private XAttribute GenerateCurrentLangAttribute()
        {
            return Messages.Messages.Culture != null
                       ? new XAttribute(XmlAttributeLang, Messages.Messages.Culture.TwoLetterISOLanguageName)
                       : new XAttribute(XmlAttributeLang, "en");
        }
    }
}
