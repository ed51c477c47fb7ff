/*
 * Runs a permission upload check through the RST plugin wrapper, passing entitlement and DACS
 * settings read from configuration. Before the call it may set the EnableProxyAgentEnvVar process
 * variable to TRUE and clear it afterwards. When configuration has no P2PS list, it may copy one
 * into temporary settings. The plugin's result and error text are kept in fields, so ProcessValue
 * can attach the error to a Fail outcome. The internal constructor takes the three dependencies
 * from the caller, while the public one builds the default wrappers.
 */
using System;
using QUADARIO.SystemTest.InfoNetwork.Util;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    public class IDNPermissionUploader : BaseTestCaseRealtime<bool>
    {
        /// <summary>
        /// _result and _error start empty and hold the last plugin response; a run whose plugin
        /// call returns null or throws leaves them as they were.
        /// </summary>
        private string _result;
        private string _error;
        private readonly IEikon _eikon;
        private readonly IEnvironment _environment;
        private readonly IRstPluginCLRWrapper _rstPluginClrWrapper;
        /// <summary>
        /// Both of these fields are set anew on each TestLogic call and record whether that call
        /// has to undo its environment change.
        /// </summary>
        private string _enableproxyagentenvvar;
        private bool _addNewEnvironmentVariable;

        public IDNPermissionUploader()
            : base("IDNPERMUP")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_111;
            _groupId = "#group.realtime";
            _testId = "111";
            _groupName = "network";
            _result = string.Empty;
            _error = string.Empty;
            _eikon = new EikonWrapper();
            _environment = new EnvironmentWrapper();
            _rstPluginClrWrapper = new RstPluginWrapper();
        }

        /// <summary>
        /// Same setup as the public constructor, but with dependencies supplied by the caller.
        /// </summary>
        internal IDNPermissionUploader(IEikon eikon, IEnvironment environment, IRstPluginCLRWrapper rstPluginClrWrapper)
            : base("IDNPERMUP")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_111;
            _groupId = "#group.realtime";
            _testId = "111";
            _groupName = "network";
            _result = string.Empty;
            _error = string.Empty;
            _eikon = eikon;
            _environment = environment;
            _rstPluginClrWrapper = rstPluginClrWrapper;
        }

        private string TestLogic()
        {
            _enableproxyagentenvvar = "EnableProxyAgentEnvVar";
            _addNewEnvironmentVariable = false;
            var enableproxyagentvalue = _environment.GetEnvironmentVariable(_enableproxyagentenvvar);
            //For terminal services  (P2PS does not work when.EnableProxyAgent environment variable exists and not set to true)
            if (string.IsNullOrWhiteSpace(enableproxyagentvalue) && _environment.EventExists("EnableProxyAgent"))
            {
                // The variable is set only when it is unset or blank and the EnableProxyAgent
                // event exists, and only for this process; the flag marks it for clearing after
                // the plugin call.
                _addNewEnvironmentVariable = true;
                _environment.SetEnvironmentVariable(_enableproxyagentenvvar, "TRUE", EnvironmentVariableTarget.Process);
            }
            string canUploadEntitlements = _eikon.GetKobraConfigPropertyValue("DPRM/CAN_UPLOAD_ENTITLEMENTS");
            string dacsUserName = _eikon.GetKobraConfigPropertyValue("RDE_REALTIME_DACSUSERNAME");
            string dacsPosition = _eikon.GetKobraConfigPropertyValue("RDE_REALTIME_DACSPOSITION");
            string dacsApplication = _eikon.GetKobraConfigPropertyValue("COMMON.PIXL.KOBRA.AUTHENTICATION.STANDARD.APPLICATIONID");
            string dacsService = _rstPluginClrWrapper.GetDacsService();

            // Missing settings are only logged; the plugin call still goes ahead with the empty or
            // null values.
            if (string.IsNullOrEmpty(canUploadEntitlements)) Logger.Error("IDNPermissionUploader.GetValue(): Cannot get Upload Entitlements");
            if (string.IsNullOrEmpty(dacsUserName)) Logger.Error("IDNPermissionUploader.GetValue(): Cannot get DACSUserName");
            if (string.IsNullOrEmpty(dacsPosition)) Logger.Error("IDNPermissionUploader.GetValue(): Cannot get DACSPosition");
            if (string.IsNullOrEmpty(dacsApplication)) Logger.Error("IDNPermissionUploader.GetValue(): Cannot get DACSApplication ID");
            if (string.IsNullOrEmpty(dacsService)) Logger.Error("IDNPermissionUploader.GetValue(): Cannot get DACS Service");

            string p2psLocation = _eikon.GetKobraConfigPropertyValue("RDE_P2PS_LIST");

            // A blank P2PS location triggers a fallback read from another provider before the
            // plugin runs.
            if (string.IsNullOrWhiteSpace(p2psLocation))
                SetP2PSListFromDacsEnvFile();

            try
            {
                // A null response or a logged exception leaves _result unchanged, so TestLogic
                // then returns whatever _result already held.
                IRstPluginClrResponse result = _rstPluginClrWrapper.TestPermissionUploader(canUploadEntitlements, dacsUserName, dacsPosition, dacsApplication, dacsService);
                if (result != null)
                {
                    _result = result.GetResult();
                    _error = result.GetError();
                }
            }
            catch (Exception e)
            {
                Logger.Error("IDNPermissionUploader.GetValue(): Exception occur while TestPerfmissionUploader - {0}", e.ToString());
            }

            // The variable is cleared only when this call set it, so a value that was already
            // present is left alone.
            if (_addNewEnvironmentVariable)
            {
                _environment.SetEnvironmentVariable(_enableproxyagentenvvar, string.Empty, EnvironmentVariableTarget.Process);//Rollback to original state.
            }

            return _result;
        }

        /// <summary>
        /// Virtual, so a derived class can replace the fallback. A blank value is not stored, and
        /// any exception from reading or storing is swallowed, leaving settings unchanged.
        /// </summary>
        protected virtual void SetP2PSListFromDacsEnvFile()
        {
            try
            {
                KobraProviderWrapper wrapperTemp = new KobraProviderWrapper();
                string p2psLocationTemp = wrapperTemp.GetProperty("RDE_P2PS_LIST");
                if (!string.IsNullOrWhiteSpace(p2psLocationTemp))
                {
                    _eikon.SetSettingValue("Temporary", "RDE_P2PS_LIST", p2psLocationTemp);
                }
            }
            catch (Exception)
            { }
        }

        protected override bool RunTestCase()
        {
            try
            {
                // Only "Pass" counts as success; any exception gives false.
                return TestLogic() == "Pass";
            }
            catch
            {
                return false;
            }
        }

        public override bool GetFailedInitRealtimeResult()
        {
            return false;
        }

        protected override void GetValue()
        {
            try
            {
                // Skips the plugin call when real-time setup failed, giving the raw value that
                // ProcessValue maps to InitRealtimeFailure.
                if (!Engine.IsInitialRealtimeSuccess)
                {
                    RawValue = "Cannot initialize Real-time";
                    return;
                }
                RawValue = TestLogic();
            }
            catch (Exception e)
            {
                // An exception whose message equals the init-failure text is treated like the
                // check above; any other exception becomes "Fail", and its message becomes the
                // first error parameter.
                if (e.Message == "Cannot initialize Real-time")
                {
                    RawValue = e.Message;
                    _errorParameter1 = e.Message;
                }
                else
                {
                    RawValue = "Fail";
                    _errorParameter1 = e.Message;
                }
            }
        }

        protected override void ProcessValue()
        {
            _resultID = "tr.111.default";
            switch (RawValue)
            {
                case "Pass":
                    _status = TestStatus.Pass;
                    _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_111_0;
                    break;

                case "Cannot initialize Real-time":
                    _status = TestStatus.InitRealtimeFailure;
                    _description = Messages.Messages.TESTMSG_DC_TITLE_SYSTEM_PLUGIN_REALTIME_FAILURE;
                    break;

                case "Deactivated":
                    _status = TestStatus.Inconclusive;
                    _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_111_2;
                    break;

                case "Timeout":
                    _status = TestStatus.Fail;
                    // Timeout and unrecognised texts both get a Fail status and the same property
                    // placeholder as their description.
                    _description = "%(runPropertyURI='value')";
                    break;

                case "Fail":
                    _status = TestStatus.Fail;
                    _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_111_3;
                    // The trailing full stop is removed before the error goes into a message, and
                    // a recommendation is added only when error text remains.
                    _error = StringManipulator.RemoveSentenceFullstop(_error);
                    if (!string.IsNullOrEmpty(_error))
                    {
                        SetVariable("error", _error);
                        _recommendation = Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TO_111_3;
                    }
                    break;

                default:
                    _status = TestStatus.Fail;
                    _description = "%(runPropertyURI='value')";
                    break;
            }
        }
    }

}
