namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    using System;

    using Microsoft.Win32;

    using QUADARIO.SystemTest.Core;
    using QUADARIO.SystemTest.Messages;
    using QUADARIO.SystemTest.OpsConsole.Core;
    using QUADARIO.SystemTest.Core.Utils;

    /// <summary>
    /// Checks the installed Flash Player plugin version.
    /// </summary>
    public class FlashPluginVersion : Test
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FlashPluginVersion"/> class.
        /// </summary>
        public FlashPluginVersion()
        {
            Init();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The init.
        /// </summary>
        public void Init()
        {
            _title = Messages.TESTMSG_DC_TITLE_TEST_90;
            _groupId = "#group.prerequisites.software";
            _testId = "90";
            _defaultDescription = null;
            _defaultRecommendation = Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_90;
            _groupName = "Prerequisites";
            CreateResultsList();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The get value.
        /// </summary>
        protected override void GetValue()
        {
            string version = "";

            // Minimum Adobe Flash version
            string minVersion = "10.1.0.0";
            // Lower threshold: versions between this and minVersion pass only if the Connect
            // add-in is installed.
            string minAcaVersion = "9.0.115.0";
            string[] TempValue0 = minVersion.Split('.');
            string[] TempValue1 = minAcaVersion.Split('.');
            int[] minValue = Array.ConvertAll(TempValue0, new Converter<string, int>(int.Parse));
            int[] acaMinValue = Array.ConvertAll(TempValue1, new Converter<string, int>(int.Parse));
            // Returns empty both when the key is missing and when reading fails, so both report
            // "not installed".
            version = GetFlashPlayerVersionString();

            // Check install state of Flash Player; if not installed, no version to check
            if (string.IsNullOrEmpty(version))
            {
                RawValue = "Flash Plugin is not installed.";
                return;
            }

            // Replace the comma(,) in the version number with dot(.)
            version = version.Replace(',', '.');

            // Split version number
            string[] TempValue = version.Split('.');
            // int.Parse throws on a non-numeric part, and CompareVersion needs at least four
            // parts; neither is caught here.
            int[] val = Array.ConvertAll(TempValue, new Converter<string, int>(int.Parse));

            // Compare each number of the version number
            int result = CompareVersion(val, minValue);

            // if installed version is newer than minimum level, return as valid
            if (result > 0)
            {
                RawValue = "valid";
                SetVariable("FlashVersion", version);
            }
            else
            {
                result = CompareVersion(val, acaMinValue);

                // if installed version is newer than the Adobe Connect Add-in minimum level, check for the add-in
                if (result > 0)
                {
                    var acaKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\Adobe Connect Add-in");
                    // Only the presence of DisplayName matters, not its content.
                    var acaCheckValue = acaKey != null ? acaKey.GetValue("DisplayName") : null;
                    if (acaCheckValue != null)
                    {
                        RawValue = "valid";
                        SetVariable("FlashVersion", version + " + Adobe Connect Add-in");
                    }
                    else
                    {
                        RawValue = "old";
                        SetVariable("FlashVersion", version);
                    }
                    
                }
                else
                {
                    // otherwise, return as old
                    RawValue = "old";
                    SetVariable("FlashVersion", version);
                }
            }
        }

        private void CreateResultsList()
        {
            AddTestResult(
                new TestResult(
                    "Flash Plugin is not installed.", 
                    "test.90.warning", 
                    TestStatus.Information, 
                    Messages.TESTMSG_RUN_DESCRIPTION_TEST_90_0));

            AddTestResult(
                new TestResult(
                    "old", 
                    "test.90.warning", 
                    TestStatus.Information, 
                    Messages.TESTMSG_OLD_VERSION_TEST_90_0));

            // The description is a placeholder filled from the FlashVersion variable set in
            // GetValue.
            AddTestResult(new TestResult("valid", "test.90.warning", TestStatus.Success, "%(runPropertyURI='FlashVersion')"));
        }

        #endregion

        /// <summary>
        /// The get flash player version string.
        /// </summary>
        /// <returns>
        /// The get flash player version string.
        /// </returns>
        private string GetFlashPlayerVersionString()
        {
            try
            {
                var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Macromedia\FlashPlayer");
                
                if (key != null)
                {
                    var curVersion = Convert.ToString(key.GetValue("CurrentVersion"));
                    return curVersion;
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The compare version.
        /// </summary>
        /// <param name="a">
        /// The a.
        /// </param>
        /// <param name="b">
        /// The b.
        /// </param>
        /// <returns>
        /// The compare version.
        /// </returns>
        private int CompareVersion(int[] a, int[] b)
        {
            if (a[0] > b[0])
            {
                return 1;
            }

            if (a[0] < b[0])
            {
                return -1;
            }

            if (a[1] > b[1])
            {
                return 1;
            }

            if (a[1] < b[1])
            {
                return -1;
            }

            if (a[2] > b[2])
            {
                return 1;
            }

            if (a[2] < b[2])
            {
                return -1;
            }

            if (a[3] > b[3])
            {
                return 1;
            }

            if (a[3] < b[3])
            {
                return -1;
            }

            return 0;
        }
    }
}
