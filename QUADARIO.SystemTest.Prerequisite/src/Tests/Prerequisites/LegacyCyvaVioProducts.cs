/*
 * Detects installed legacy add-in products through the Windows Installer COM object and turns the
 * findings into one result key plus a set of report variables. GetValue probes the product codes
 * in listVersions in table order, takes the first one that is installed and stores it without
 * braces as RawValue; otherwise it stores 0, XTRA5UNINSTALL or unableToRetrieveDataError. GetValue
 * also fills _eikonOfficeValue with the names of installed office add-ins and records the
 * switch-over detection. ProcessValue relies on that state, so it must run after GetValue: it may
 * replace RawValue with an office compatibility key and writes the report variables before calling
 * the base implementation. _detectedProduct collects display names from every detection step and
 * is rendered as one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Utils;
using WindowsInstaller;
using QUADARIO.SystemTest.Core;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    [Eikon4Required]
    public class LegacyCyvaVioProducts : Test
    {
        /// <summary>
        /// Comma-separated names of installed office add-ins, built by GetEikonOfficeLegacyProduct;
        /// an empty string means none were found or Excel is reported as not installed.
        /// </summary>
        string _eikonOfficeValue = "";
        string _eikonOfficeValueDesc = "";
        /// <summary>
        /// Accumulates display names from GetEikonOfficeLegacyProduct, the GetValue loop and both
        /// property setters; DumpResult later removes empty entries from it in place.
        /// </summary>
        private List<string> _detectedProduct;

        internal string _eikonOffice
        {
            get { return _eikonOfficeValue; }
            // Stores the value, publishes it as eikonOfficeLegacyProduct and splits it on commas
            // only, so "A, B" adds "A" and " B" with the leading space kept.
            set
            {
                _eikonOfficeValue = value;
                SetVariable("eikonOfficeLegacyProduct", _eikonOfficeValue);

                foreach (var name in value.Split(','))
                {
                    _detectedProduct.Add(name);
                }
            }
        }

        internal string _eikonLegacy
        {
            get { return _eikonOfficeValue; }
            // Expects a product code without braces: it wraps the value in braces and adds the
            // name of every listVersions row whose code matches and whose name is non-empty.
            set
            {
                for (int i = 0; i < listVersions.GetLength(0); i++)
                {
                    if (listVersions[i, 1] != "" && listVersions[i, 0] == "{" + value + "}")
                    {
                        _detectedProduct.Add(listVersions[i, 1]); 
                    }
                }
            }
        }
        /// <summary>
        /// Each row holds a braced product code and its display name; rows 6 to 8 have empty names,
        /// so they never add to _detectedProduct. GetValue and ProcessValue refer to rows 6, 7 and
        /// 8 by index and by code, so reordering the rows changes the results.
        /// </summary>
        private string[,] listVersions = {
        {"{967394BC-4113-42F9-92EF-727738EFA8A3}","Calleria 3000 Xtra version 4.5.0"},
        {"{4E5BDE71-4EAB-4E87-B84E-35A3C2855CC5}","Calleria 3000 Xtra 4.5.1, 4.5.2 or 4.5.3" },
        {"{1B952369-E4AB-40E1-B0CF-0A37DD72A655}" , "Calleria 3000 Xtra version 4.5.0"},
        {"{A94EFBB9-DCA6-4619-B9B0-D55C2D7EBC68}","Calleria 3000 Xtra 4.5.1, 4.5.2 or 4.5.3"},
        {"{DDB51969-0D5A-4E0C-8216-8D5012AB05DE}", "Calleria PowerPlus Pro version 4.5.0"},
        {"{4A76AD73-E9D1-4C57-88A4-74E84B366AF7}", "Calleria PowerPlus Pro version 4.5.1 or 4.5.2"},
        {"{43D2A116-2665-438B-9562-E7E0DB3E5CD0}", ""},
        {"{426141DF-03CF-4D3A-B9BA-99A4311B2F23}", ""},
        {"{86E851AE-ABBD-4D64-9BA3-A59B2E618A3F}", ""}
        };

        private bool _isSwitchOverAppInstall;
        /// <summary>
        /// Maps an office add-in name to the short code used in the recommendation text; the keys
        /// must equal names in GetEikonOfficeLegacyProduct's table, because matching is a substring
        /// test against _eikonOfficeValue.
        /// </summary>
        private Dictionary<string, string> _swtichOverCompatibilityProduct = new Dictionary<string, string>()
        {
            { "Minerex Calleria Spreadsheet Link", "TRSL" },
            { "Minerex Calleria for Microsoft Office", "TRMSO"}
        };

        /// <summary>
        /// If any of these names occurs in _eikonOfficeValue, ProcessValue reports
        /// EIKON_OFFICE_LEGACY_PRODUCT, whatever else is installed.
        /// </summary>
        private string[] _LegacyInCompatibilityProduct = new string[]
        {
            "Calleria-Link For Calleria Knowledge",
            "Calleria-Link For Wealth Manager",
            "Minerex Calleria Blueprint for Deal Making"
        };

        public LegacyCyvaVioProducts()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_78;
            _groupId = @"#group.prerequisites.software";
            _testId = "78";
            _defaultDescription = null;
            _groupName = "Prerequisites";
            // Created before any detection step runs, because the setters,
            // GetEikonOfficeLegacyProduct and GetValue all add to it.
            _detectedProduct = new List<string>();
            // Create test cases
            CreateResultsList();
        }


        protected override void GetValue()
        {
            bool isOfficeLegacy = false;
            string strguidname="";
            string guidString = "0";

            try
            {                
                // Assigned to the field directly rather than through _eikonOffice, so no variable
                // is published and nothing is split here; GetEikonOfficeLegacyProduct records its
                // own names in _detectedProduct.
                _eikonOfficeValue = GetEikonOfficeLegacyProduct();
                //Check if Xtra 5 is installed
                strguidname = MSIProductName(listVersions[8, 0]);

                if (strguidname != "")
                {
                    // A positive result here blocks the uninstall branch below, even when a row 6
                    // or 7 product is also installed.
                    isOfficeLegacy = true;
                }
                //Check if Xtra 4.5.x or Xtra 5 is installed
                for (int i = 0; i < listVersions.GetLength(0); i++)
                {
                    // The loop stops at the first installed row, so earlier rows take precedence;
                    // row 8 is reached only when rows 0 to 7 are all absent.
                    strguidname = MSIProductName(listVersions[i, 0]);

                    if (strguidname != "")
                    {
                        guidString = listVersions[i, 0];
                        //Record installed product name (the reasonDetail which will be use in HTML generation)
                        if (listVersions[i, 1] != "")
                        {
                            _detectedProduct.Add(listVersions[i, 1]);
                        }
                        // XTRA5UNINSTALL is reported only when row 6 or 7 matched, row 8 is
                        // absent, the run is not standalone, the uninstall flag is set and the
                        // user has admin rights. The early return leaves _isSwitchOverAppInstall
                        // false.
                        if (!isOfficeLegacy && !SystemTestProxy.Instance.EikonDMInfo.IsRunningSystemtestStandalone && (i == 6 || i == 7) && SystemTestProxy.Instance.EikonDMInfo.IsUninstallXTra5 && WindowsUserAccountInfoUtils.HasAdminRights())
                        {
                            guidString = "XTRA5UNINSTALL";
                            RawValue = guidString;
                            return;
                        }
                        break;
                    }
                }
                if (guidString != "0")
                {
                    // Removes the surrounding braces so the key matches a TestResult, for example
                    // "{967394BC-4113-42F9-92EF-727738EFA8A3}" becomes
                    // "967394BC-4113-42F9-92EF-727738EFA8A3".
                    guidString = guidString.Substring(1, guidString.Length - 2);
                }
                
                RawValue = guidString;
                _isSwitchOverAppInstall = DetectSwitchOverApp();
            }
            catch (Exception ex)
            {
                Logger.Error("LegacyCyvaVioProducts.GetValue(): error = " + ex.Message);
                RawValue = "unableToRetrieveDataError";
            }

        }
        protected override void ProcessValue()
        {
            try
            {
                bool isOfficeLegacy = false;
                string separator = string.Empty;
                // Every variable the report may reference is first set to empty, so each one is
                // defined even when the branches below do not assign it.
                SetVariable("eikonOfficeLegacyProductRec", string.Empty);
                SetVariable("eikonOfficeLegacyProductDesc", string.Empty);
                SetVariable("xtraLegacyProductDesc", string.Empty);
                SetVariable("switchOverToolInstallDesc", string.Empty);
                SetVariable("eikonOfficeCompatibilityProductDesc", string.Empty);
                SetVariable("eikonOfficeCompatibilityProductRec", string.Empty);
                SetVariable("eikonOfficeIncompatibilityProductDesc", string.Empty);
                SetVariable("allEikonOfficeLegacyProductDesc", string.Empty);
                SetVariable("allEikonOfficeLegacyProductRec", string.Empty);

                // Only 0 and the keys of rows 6 to 8 enable the office analysis. The row 8 key is
                // rewritten to 0, so it reports the none-detected result. Row 0 to 5 keys,
                // XTRA5UNINSTALL and unableToRetrieveDataError leave RawValue unchanged.
                switch (RawValue)
                {
                    case "0":
                        isOfficeLegacy = true;
                        break;
                    case ("86E851AE-ABBD-4D64-9BA3-A59B2E618A3F"):
                        RawValue = "0";
                        isOfficeLegacy = true;
                        break;
                    case ("43D2A116-2665-438B-9562-E7E0DB3E5CD0"):
                        isOfficeLegacy = true;
                        SetVariable("xtraLegacyProductDesc", "Calleria 3000 Xtra version 5.0");
                        break;
                    case ("426141DF-03CF-4D3A-B9BA-99A4311B2F23"):
                        isOfficeLegacy = true;
                        SetVariable("xtraLegacyProductDesc", "Calleria 3000 Xtra version 5.1");
                        break;
                    default:
                        break;
                }

                if (_eikonOfficeValue != string.Empty)
                {
                    if (isOfficeLegacy == true )
                    {
                        // A row 6 or 7 key is still in RawValue, so the description variables get
                        // a leading ", " to follow that product's description.
                        if (RawValue != "0")
                        {
                            separator = ", ";
                        }
                        // Both queries use substring tests on the joined name string and are lazy,
                        // so they are evaluated again on each use below.
                        var productInCompatibilityDesc = _LegacyInCompatibilityProduct.Where(product => _eikonOfficeValue.Contains(product));
                        var productCompatibilityDesc = _swtichOverCompatibilityProduct.Keys.ToList().Where(product => _eikonOfficeValue.Contains(product));

                        var productCompatibilityDetailList = new List<string>();
                        var productCompatibilityActionList = new List<string>();

                        foreach (var product in productCompatibilityDesc)
                        {
                            productCompatibilityDetailList.Add(product + " (" + _swtichOverCompatibilityProduct[product] + ")");
                            productCompatibilityActionList.Add(_swtichOverCompatibilityProduct[product] );
                        }

                        // Each combined list holds the incompatible names plus one slash-joined
                        // entry for the compatible ones; when no compatible product was found,
                        // that entry is empty and DumpResult drops it.
                        var allProductListDesc = new List<string>(productInCompatibilityDesc);
                        var allProductListAction = new List<string>(productInCompatibilityDesc);

                        allProductListDesc.Add(DumpResultWithSlash(productCompatibilityDetailList));
                        allProductListAction.Add(DumpResultWithSlash(productCompatibilityActionList));

                        SetVariable("eikonOfficeCompatibilityProductDesc", separator+ DumpResultWithSlash(productCompatibilityDetailList));
                        SetVariable("eikonOfficeCompatibilityProductRec", DumpResultWithSlash(productCompatibilityActionList));

                        SetVariable("eikonOfficeIncompatibilityProductDesc", DumpResult(productInCompatibilityDesc.ToList()));
                        SetVariable("allEikonOfficeLegacyProductDesc", separator + DumpResult(allProductListDesc));
                        SetVariable("allEikonOfficeLegacyProductRec", DumpResult(allProductListAction));

                        // Precedence: any incompatible add-in wins, then an installed switch-over
                        // tool, otherwise the WITHOUT key.
                        if (productInCompatibilityDesc.Any())
                        {
                            RawValue = "EIKON_OFFICE_LEGACY_PRODUCT";
                        }
                        else if (_isSwitchOverAppInstall)
                        {
                            SetVariable("switchOverToolInstallDesc", "SwitchOver Tool has been installed.");
                            RawValue = "EIKON_OFFICE_COMPATIBILITY_WITH_SWITCHOVERTOOL";
                        }
                        else
                        {
                            RawValue = "EIKON_OFFICE_COMPATIBILITY_WITHOUT_SWTICHOVERTOOL";
                        }
                    }
                }
                // This runs for every RawValue, so the recommendation always lists all collected
                // names, even when the office block was skipped.
                string detectedProducts = DumpResult(_detectedProduct);
                _eikonOfficeValueDesc = separator + _eikonOfficeValue;
                SetVariable("eikonOfficeLegacyProductRec", detectedProducts);
                SetVariable("eikonOfficeLegacyProductDesc", _eikonOfficeValueDesc);
                // Called only after RawValue holds its final key, because the office branch may
                // have replaced it.
                base.ProcessValue();
            }
            catch (Exception ex)
            {
                Logger.Error("LegacyCyvaVioProducts.ProcessValue(): error = " + ex.Message);
                RawValue = "unableToRetrieveDataError";
            }
        }
        /// <summary>
        /// Registers one result per brace-stripped product code for rows 0 to 7 (rows 0 to 5
        /// Critical, rows 6 and 7 Ok), plus the outcome keys set in GetValue and ProcessValue; row
        /// 8's code needs no entry because ProcessValue rewrites it to 0.
        /// </summary>
        private void CreateResultsList()
        {
            AddTestResult(new TestResult("967394BC-4113-42F9-92EF-727738EFA8A3", "to.business.rstplugin.information.kobra.4.5.0", TestStatus.Critical,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_KOBRA_4_5_0,Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_LEGACY_PRODUCT_DETECTION));
            AddTestResult(new TestResult("4E5BDE71-4EAB-4E87-B84E-35A3C2855CC5", "tr.business.rstplugin.information.kobra.4.5.1", TestStatus.Critical,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_KOBRA_4_5_1, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_LEGACY_PRODUCT_DETECTION));
            AddTestResult(new TestResult("1B952369-E4AB-40E1-B0CF-0A37DD72A655", "tr.business.rstplugin.information.xtra.4.5.0", TestStatus.Critical,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_4_5_0, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_LEGACY_PRODUCT_DETECTION));
            AddTestResult(new TestResult("A94EFBB9-DCA6-4619-B9B0-D55C2D7EBC68", "tr.business.rstplugin.information.xtra.4.5.1", TestStatus.Critical,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_4_5_1, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_LEGACY_PRODUCT_DETECTION));
            AddTestResult(new TestResult("DDB51969-0D5A-4E0C-8216-8D5012AB05DE", "tr.business.rstplugin.information.pppro.4.5.0", TestStatus.Critical,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_PPPRO_4_5_0, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_LEGACY_PRODUCT_DETECTION));
            AddTestResult(new TestResult("4A76AD73-E9D1-4C57-88A4-74E84B366AF7", "tr.business.rstplugin.information.pppro.4.5.1", TestStatus.Critical,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_PPPRO_4_5_1, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_LEGACY_PRODUCT_DETECTION));
            AddTestResult(new TestResult("43D2A116-2665-438B-9562-E7E0DB3E5CD0", "tr.business.rstplugin.information.xtra.5.0", TestStatus.Ok,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_5_0, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_5_0));
            AddTestResult(new TestResult("426141DF-03CF-4D3A-B9BA-99A4311B2F23", "tr.business.rstplugin.information.xtra.5.1", TestStatus.Ok,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_5_1, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_5_1));
            AddTestResult(new TestResult("0", "to.business.rstplugin.information.nonedetected", TestStatus.Ok,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_NONEDETECTED));
            AddTestResult(new TestResult("XTRA5UNINSTALL", "tr.business.rstplugin.information.WebInstall", TestStatus.Error,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_WEBINSTALL));
            AddTestResult(new TestResult("unableToRetrieveDataError", "tr.error.unable_to_retrieve_data", TestStatus.Error,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA));
            AddTestResult(new TestResult("EIKON_OFFICE_LEGACY_PRODUCT", "tr.business.rstplugin.information.officelegacyproduct", TestStatus.Critical,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_LEGACY_OFFICE_ONLY, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_LEGACY_PRODUCT_DETECTION));
            AddTestResult(new TestResult("EIKON_OFFICE_COMPATIBILITY_WITH_SWITCHOVERTOOL", "tr.business.rstplugin.information.officecompatibility_with_switchovertool", TestStatus.Ok,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_OFFICE_COMPATIBILITY_WITH_SWITCHOVERTOOL, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_OFFICE_COMPATIBILITY_WITH_SWITCHOVERTOOL));
                AddTestResult(new TestResult("EIKON_OFFICE_COMPATIBILITY_WITHOUT_SWTICHOVERTOOL", "tr.business.rstplugin.information.officecompatibility_without_switchovertool", TestStatus.Critical,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_OFFICE_COMPATIBILITY_WITHOUT_SWTICHOVERTOOL, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_OFFICE_COMPATIBILITY_WITHOUT_SWTICHOVERTOOL_2));
        }

        /// <summary>
        /// Formats an HTML anchor with href and text inserted as given.
        /// </summary>
        static string CreateHtmlLink(string href, string text)
        {
            return String.Format("<a href='{0}'>{1}</a>", href, text);
        }

        /// <summary>
        /// Returns the product name, followed by " - " and VersionString when one is found; an
        /// empty string, which callers treat as not installed, results from any failed lookup.
        /// </summary>
        string MSIProductName(string guid)
        {
            try
            {
                string strResult = GetMsiProductInfo(guid, "ProductName");

                if (strResult != "")
                {
                    string strversion = GetMsiProductInfo(guid, "VersionString");
                    if (strversion != "")
                    {
                        strResult = strResult + " - " + strversion;
                    }
                }
                return strResult;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Same as MSIProductName, but reads the ProductVersion property for the version suffix.
        /// </summary>
        string MSIOfficeProductName(string guid)
        {
            try
            {
                string strResult = GetMsiProductInfo(guid, "ProductName");

                if (strResult != "")
                {
                    string strversion = GetMsiProductInfo(guid, "ProductVersion");
                    if (strversion != "")
                    {
                        strResult = strResult + " - " + strversion;
                    }
                }
                return strResult;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the names of installed office add-ins joined with ", ", for example "A" after
        /// the first hit and "A, B" after the second, and adds each name to _detectedProduct.
        /// </summary>
        string GetEikonOfficeLegacyProduct()
        {
            string strResult = "";
            string word = GetGlobalReDefineResult("excel.version");
            // Relies on another test's stored result for excel.version; without Excel, no add-ins
            // are searched for.
            if (word == "not_install" )
            { return ""; }

            string[,] strProductGUID = {
                                       {"{1FBCA380-0BDE-4431-A0A9-2094D5BB812A}","Minerex Calleria Spreadsheet Link"},
                                       {"{7767109D-C4AA-4575-B5FD-F3D28C507166}","Minerex Calleria Spreadsheet Link"},
                                       {"{5CFA1974-605B-4639-A04A-56FBD298D8F2}","Minerex Calleria for Microsoft Office"},
                                       {"{0D1D94CF-0555-4261-A47B-82932C293686}","Calleria-Link For Calleria Knowledge"},
                                       {"{BD9575FD-D58C-48C2-8255-F64C062F15B1}","Calleria-Link For Wealth Manager"},
                                       {"{6F6703AC-D55E-4303-81D5-678E955BBC0F}","Minerex Calleria Blueprint for Deal Making"},
                                       {"{0D0E4267-7CE3-4067-A96B-666EBBB48BD5}","Minerex Calleria Blueprint for Deal Making"},
                                    };

            List<KeyValuePair<string, string>> words = new List<KeyValuePair<string, string>>();
            // Expands each upgrade code into its related product codes, keeping the table name for
            // each.
            GetMsiProductCode(strProductGUID, ref words);

            // Distinct drops pairs that are equal in both code and name, so the same installed
            // product is not counted twice.
            foreach (var compatibleValue in words.Distinct())
            {
                string strguidname = MSIOfficeProductName(compatibleValue.Key);

                if (strguidname != "")
                {

                    //Record installed product name (the reasonDetail which will be use in HTML generation)
                    strResult = ( strResult == "" ? compatibleValue.Value : strResult + ", " + compatibleValue.Value);
                    _detectedProduct.Add(compatibleValue.Value);
                }
            }
            return strResult;
        }

        /// <summary>
        /// Creates a fresh Installer COM instance on each call and reads one product property. Any
        /// exception, including a ProgID that is not registered (GetTypeFromProgID then returns
        /// null), yields an empty string; an empty property name yields null.
        /// </summary>
        string GetMsiProductInfo(string msiGUID, string msiProperty)
        {
            string strResult = "";
            Type instType = Type.GetTypeFromProgID("WindowsInstaller.Installer");
            Installer installer;

            try
            {
                installer = (Installer)Activator.CreateInstance(instType);

                if (msiProperty != "")
                    strResult = installer[msiGUID, msiProperty];
                else
                    return null;
                return strResult;
            }

            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Appends to productCodes, not replaces. If an exception occurs, the pairs added so far
        /// remain and the error is only traced.
        /// </summary>
        void GetMsiProductCode(string[,] upgradeCode, ref List<KeyValuePair<string, string>> productCodes)
        {
            try
            {
                Type instType = Type.GetTypeFromProgID("WindowsInstaller.Installer");
                Installer installer = (Installer)Activator.CreateInstance(instType);

                for (int index = 0; index < upgradeCode.GetLength(0); index++)
                {
                    var related = installer.get_RelatedProducts(upgradeCode[index, 0]);
                    if (related.Count > 0)
                    {
                        // AddRange enumerates the Select at once, so the lambda reads the current
                        // index before the loop advances.
                        productCodes.AddRange(related.Cast<string>().Select(prodCode => new KeyValuePair<string, string>(prodCode, upgradeCode[index, 1])));
                    }
                    else
                    {
                        // When no related product is found, the table code itself is kept, so
                        // MSIOfficeProductName probes it directly as a product code.
                        productCodes.Add(new KeyValuePair<string, string>(upgradeCode[index, 0], upgradeCode[index, 1]));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Trace("LegacyCyvaVioProducts:GetMsiProductCode Error =>" + ex.Message);
            }
        }

        /// <summary>
        /// Removes empty strings from the passed list in place, then joins the rest as English
        /// prose: ["a","","b","c"] gives "a, b and c", ["a"] gives "a", and an empty list gives "".
        /// </summary>
        string DumpResult(List<string> someStringList)
        {
            Predicate<string> rule = delegate(String a) { return a == ""; };
            someStringList.RemoveAll(rule);

            return string.Join(", ", someStringList.Take(someStringList.Count - 1))
                      + (someStringList.Count <= 1 ? "" : " and ")
                      + someStringList.LastOrDefault();
        }

        /// <summary>
        /// Joins items with " / ", for example ["X (T)","Y (U)"] gives "X (T) / Y (U)"; an empty
        /// list gives "".
        /// </summary>
        string DumpResultWithSlash(List<string> someStringList)
        {
            string result = "";
            foreach (var item in someStringList)
            {
                result = result + item;
                if (someStringList.IndexOf(item) != someStringList.Count - 1)
                {
                    result = result + " / ";
                }

            }
            return result;
        }

        /// <summary>
        /// Reports the switch-over application as installed when a product name can be read for its
        /// fixed product code.
        /// </summary>
        private bool DetectSwitchOverApp()
        {
            string switchOverGuids = "{419606CF-1F0C-4889-B71D-4919D2AB4164}";

            string strguidname = MSIProductName(switchOverGuids);

            if (strguidname != "")
            {
                return true;
            }
            return false;
        }
    }
}
