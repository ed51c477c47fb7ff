/*
 * Reports Excel's user interface language. TestLogic takes the Excel version from a global
 * prerequisite result, or asks ExcelVersion directly when that result is empty. It parses the
 * version to an integer, reads the UILanguage value under that Office version's current-user
 * registry key, and maps the code to a locale name. The code is kept in _excelLanguageCode and the
 * name in _excelLanguage. The "languageString" variable starts as a placeholder and is replaced
 * with the name when one is found. GetValue and RunTestCase both rerun this logic, and RunTestCase
 * joins the name and code for display.
 */
namespace QUADARIO.SystemTest.Tests.Information
{
    using System;

    using Microsoft.Win32;
    using QUADARIO.SystemTest.Messages;
    using QUADARIO.SystemTest.OpsConsole.Core;
    using Status = QUADARIO.SystemTest.TestStatus;
    using QUADARIO.SystemTest.Tests.Prerequisites;
    using QUADARIO.SystemTest.Utils;

    #region Excel Language Test (#29)

    public class ExcelLanguage : BaseTestCase<string>
    {
        #region Public properties

        /// <summary>
        /// Setting the code also copies it into RawValue, so the raw result follows the last code
        /// assigned through this property.
        /// </summary>
        internal string ExcelLangCode
        {
            get
            {
                return this._excelLanguageCode;
            }

            set
            {
                this._excelLanguageCode = value;
                this.RawValue = _excelLanguageCode;
            }
        }

        private string _excelLanguageCodeString;
        /// <summary>
        /// Setting this pushes the text into the "languageString" variable, which is the same
        /// variable TestLogic updates with the locale name.
        /// </summary>
        internal string ExcelLangCodeString
        {
            get
            {
                return _excelLanguageCodeString;
            }

            set
            {
                _excelLanguageCodeString = value;
                this.SetVariable("languageString", _excelLanguageCodeString);
            }
        }
        #endregion

        #region Private fields

        /// <summary>
        /// Starts as "0". GetOfficeLanguageInfo overwrites it with the registry text, or with
        /// "unknown" when the registry read throws.
        /// </summary>
        private string _excelLanguageCode = "0";
        /// <summary>
        /// Holds the locale name from the last lookup, or null when the lookup failed or found no
        /// code. RunTestCase treats null as "no result".
        /// </summary>
        private string _excelLanguage = string.Empty;
        
        #endregion

        #region Constructors

        public ExcelLanguage()
            : base("OFFICELANG")
        {
            Init();    
        }

        #endregion Constructors

        #region Private Methods

        public void Init()
        {
            #region General Properties

            this._title = Messages.TESTMSG_DC_TITLE_TEST_29;
            this._groupId = "#group.information.system";
            this._testId = "29";
            this._defaultDescription = null;
            this._groupName = "information";

            #endregion General Properties

            // This placeholder stays in place unless TestLogic later finds a non-empty language
            // name.
            this.SetVariable("languageString", "Unable to retrieve data");

            CreateResultsList();
        }

        private void CreateResultsList()
        {
            // Every result here has status PASSED, so this test never reports a failure. The
            // entries differ only in key, result id and description.
            this.AddTestResult(new TestResult("not_install", "tr.29.not_installed", Status.PASSED, Messages.TESTMSG_RUN_DESCRIPTION_TO_29_NOT_INSTALLED));
            this.AddTestResult(new TestResult("error", "tr.29.error", Status.PASSED, Messages.TESTMSG_RUN_DESCRIPTION_TO_29_ERROR));
            this.AddTestResult(new TestResult("sxs", "tr.29.sxs", Status.PASSED, Messages.TESTMSG_RUN_DESCRIPTION_TO_29_SXS));
            this.AddTestResult(new TestResult("unknown", "tr.29.unknown", Status.PASSED, Messages.TESTMSG_RUN_DESCRIPTION_TO_29_UNKNOWN));
            this.AddTestResult(new TestResult("*", "tr.29.valid", Status.PASSED, Messages.TESTMSG_RUN_DESCRIPTION_TO_29_VALID));
        }
        #endregion Private Methods

        #region Protected Methods

        protected override void GetValue()
        {
            this.RawValue = TestLogic();
        }

        protected override string RunTestCase()
        {
            // the logic is different with QC, so recalculate the raw value
            this.RawValue = TestLogic();
            // Worked example: code "1033" with name "X" gives "X (1033)". A failed registry read
            // leaves RawValue "unknown" and the name null, so the result is an empty string.
            if (!string.IsNullOrEmpty(RawValue) && _excelLanguage != null && RawValue != "?")
            {
                return _excelLanguage + " (" + RawValue + ")";
            }
            else
            {
                return string.Empty;
            }
        }

        private string TestLogic()
        {
            
            // Get the excel version since it has been retrieved when prerequisite check
            string excelVersion = this.GetGlobalReDefineResult("excel.version");

            string value = "?";
            if (String.IsNullOrEmpty(excelVersion))
            {
                // if can not get the result from prerequisite, get it directly
                ExcelVersion version = new ExcelVersion();
                excelVersion = version.GetExcelVersionInternal();
            }

            try
            {
                // A null version text converts to 0, which reads the "0.0" key. Non-numeric text
                // throws and falls through to the catch.
                int versionNumber = Convert.ToInt32(excelVersion);
                _excelLanguage = GetOfficeLanguageInfo(versionNumber);
                value = _excelLanguageCode;
                if (!string.IsNullOrEmpty(_excelLanguage))
                {
                    this.SetVariable("languageString", _excelLanguage);
                }
            }
            catch (Exception exp)
            {
                // When the version cannot be parsed, the raw version text itself becomes the
                // value.
                value = excelVersion;
            }

            return value;
        }

        public override void Reset()
        {
            base.Reset();
        }

        public string GetOfficeLanguageInfo(int versionNumber)
        {
            // The version number is followed by ".0" in the key path, so version 16 reads under
            // Office\16.0.
            String excelRegUrl = @"Software\\Microsoft\\Office\\" + versionNumber + @".0\Common\LanguageResources\";
            try
            {
                _excelLanguageCode = RegistryKeyUtils.GetRegistryValue(RegistryHive.CurrentUser, excelRegUrl, "UILanguage", RegistryView.Default);
            }
            catch (Exception e)
            {
                Logger.Error("ExcelLanguage.GetLanguageInfoForFoundVersion(): Cannot get excel language code, error message: " + e.Message);
                // A failed read leaves "unknown" as the code, and TestLogic then returns it as the
                // raw value.
                _excelLanguageCode = "unknown";
                return null;
            }
            // An empty or absent registry value gives a null name while keeping the code as it was
            // read.
            if (string.IsNullOrEmpty(_excelLanguageCode))
            {
                return null;
            }
            else
            {
                try
                {
                    // int.Parse throws on a non-numeric code. That error is logged and null is
                    // returned, while the code field keeps its raw text.
                    return ComputerInfoUtils.GetLocaleFromLanguageId(int.Parse(_excelLanguageCode));
                }
                catch (Exception e)
                {
                    Logger.Error("ExcelLanguage.GetLanguageInfoForFoundVersion(): Cannot get excel language name from language code number " + _excelLanguageCode + ", error message: " + e.Message);
                    return null;
                }
            }
        }

        #endregion Protected Methods
    }
    #endregion
}
