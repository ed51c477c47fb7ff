/*
 * Reports the machine's language as a prerequisite check. GetValue reads the numeric locale id
 * into _LCID and RawValue, and ProcessValue turns that id into a locale string stored as the
 * languageString variable. RunTestCase calls both before expanding variables into the returned
 * description, and GetValue must run first because ProcessValue reads _LCID.
 */
using System;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    public class OperatingSystemLanguage : BaseTestCase<string>
    {
        /// <summary>
        /// Locale id filled by GetValue; ProcessValue treats zero as "no data".
        /// </summary>
        private uint _LCID;

        public OperatingSystemLanguage()
            : base("OSLANGUAGE")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_21;
            _groupId = "#group.prerequisites.software";
            _testId = "21";
            _groupName = "Prerequisites";
        }

        protected override void GetValue()
        {
            _LCID = Utils.ComputerInfoUtils.GetLCID();
            Logger.Trace(string.Format("LCID = [{0}]", _LCID));

            RawValue = _LCID.ToString();
        }

        protected override string RunTestCase()
        {
            try
            {
                GetValue();
                ProcessValue();
                ReplaceVariablesWrapper();
                return Description.Trim();
            }
            catch (Exception ex)
            {
                // Any exception in the GetValue, ProcessValue and replacement chain is logged here
                // and turned into an empty result string instead of propagating.
                Logger.Error("OperatingSystemLanguage.RunTestCase() : Failed with an exception: " + ex.Message);
                return "";
            }
        }

        protected override void ProcessValue()
        {
            _status = TestStatus.running;
            _resultID = "tr.21.default";
            _description = Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_21;

            string languageString = "";
            // A zero id sets the language to "Unknown", switches the status to info and uses the
            // unable-to-retrieve message in place of the default description.
            if (_LCID > 0)
            {
                languageString = Utils.ComputerInfoUtils.GetLocaleFromLanguageId((int)_LCID);                
            }
            else
            {
                languageString = "Unknown";
                _status = TestStatus.info;
                _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA;
            }

            Logger.Trace(string.Format("Language String = [{0}]", languageString));
            // Stored as a variable so that ReplaceVariablesWrapper can substitute it into the
            // description text.
            SetVariable("languageString", languageString);
        }
    }
}
