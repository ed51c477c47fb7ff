/*
 * Runs one system test and turns its raw value into a status, description and recommendation. Run
 * resets state and calls the overridable GetValue. Unless InternalError was reported, it then
 * matches the raw value against added TestResults and global ReDefineResults and fills in
 * defaults. It substitutes %(...) variables into the text before dispatching the test and raising
 * Executed. Global redefinitions are written into the shared ValueContainer dictionary and removed
 * by the next Reset; Export and Import move variables through a control-character string, and
 * static counters tally statuses across all instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace QUADARIO.SystemTest
{
    using Core;
    using Core.Messages;
    using Core.Utils;

    /// <summary>
    /// This represents a Test.  This is intended as a data class for now, and may
    /// be extended in future to support custom test implementations.
    /// </summary>
    public class Test : Displayable, INotifyPropertyChanged, ITest
    {
        /// <summary>
        /// Control characters that separate fields in the Export/Import string. SEP_1 sits between
        /// a name and its value and SEP_2 between pairs, so neither may appear inside names or
        /// values.
        /// </summary>
        public const char SEP_1 = (char)1;
        public const char SEP_2 = (char)2;

        /// <summary>
        /// Shared by every Test instance. Run increments one of them after each call according to
        /// the final status, and a disabled test counts as unknown. Nothing in this class resets
        /// them.
        /// </summary>
        public static int numPass = 0;
        public static int numFail = 0;
        public static int numAlert = 0;
        public static int numWarning = 0;
        public static int numInfo = 0;
        public static int numUnknown = 0;
        /// <summary>
        /// Moves to Running when Run starts, to ProcessResultDone once ProcessValue finishes (even
        /// if it throws), and to RunningDone when Run ends.
        /// </summary>
        public TestCaseState TestCaseState { get; private set; }

        /// <summary>
        /// Created on the first AddTestResult; while it is null, ProcessTestResults matches nothing
        /// and returns false.
        /// </summary>
        List<TestResult> _testResults;

        protected string _testId;
        protected string _testName;
        protected string _helpId;
        protected string _groupId;
        protected string _defaultDescription;
        protected string _defaultRecommendation;
        private TestStatus _failedStatus = TestStatus.Fail;
        //  whether this test case is valid and should be run
        private bool _enabled = true;
        //  whether this test case is help availabe in report
        private bool _isHelpAvailable = true;
        /// <summary>
        /// Only subclasses can change this, through the protected setter of IsIncludeInReport.
        /// </summary>
        private bool _isIncludeInReport = true;

        protected bool _internalError;
        protected string _internalErrorText;

        protected string _rawValue;
        protected DataType _dataType;

        // These are the result and value of applying Test Results to the Raw Value
        protected string _resultID;
        protected TestStatus _status;
        protected string _description;
        protected string _errorParameter1;
        protected string _errorParameter2;

        protected string _recommendation;

        protected string g_resultID;
        protected TestStatus g_status;
        protected string g_description;
        protected string g_recommendation;

        // global & test results
        private List<ReDefineResult> g_testResults = new List<ReDefineResult>();
        /// <summary>
        /// Keys this test wrote into the shared ValueContainer, kept so Reset can remove them
        /// again.
        /// </summary>
        private List<string> _reDefineKey = new List<string>();

        #region Constructors   
        public Test()
        {
            //  step1: initialize the initial test case state
            TestCaseState = TestCaseState.Created;
        }

        public Test(TestInfo testInfo)
        {
            Init(testInfo);
        }

        public Test(String testName)
        {
            _testName = testName;
        }

        /// <summary>
        /// Copies the test's identity, default description, group, enabled flag and failed status
        /// from testInfo; a null testInfo leaves the test unchanged. Going through the Enabled and
        /// Description setters raises PropertyChanged for Enabled, CanRun and Description.
        /// </summary>
        public void Init(TestInfo testInfo)
        {
            if (testInfo != null)
            {
                _testId = testInfo.Id.ToString();
                Title = testInfo.Name;
                _testName = testInfo.Name;
                _defaultDescription = testInfo.DefaultDescription;
                _groupId = testInfo.GroupId;
                _groupName = testInfo.GroupName;
                Enabled = testInfo.Enabled;
                FailedStatus = testInfo.FailedStatus;

                // Output items
                Description = string.Empty;
                _isHelpAvailable = testInfo.IsHelpAvailable;
            }
        }
        #endregion
        public string DefaultDescription
        {
            get
            {
                return _defaultDescription;
            }

            set
            {
                _defaultDescription = value;
            }
        }

        public TestStatus FailedStatus
        {
            get { return _failedStatus; }
            set { _failedStatus = value; }
        }

        public bool IsFixable
        {
            get;
            set;
        }

        public bool Enabled
        {
            get { return _enabled; }
            // CanRun is raised as well because the base CanRun just returns Enabled, so it changes
            // whenever Enabled does.
            set { _enabled = value; OnPropertyChanged("Enabled"); OnPropertyChanged("CanRun"); }
        }

        public bool IsHelpAvailable
        {
            get { return _isHelpAvailable; }
            set { _isHelpAvailable = value; }
        }

        public string DebugInformation { get; private set; }

        public void AddTestResult(TestResult testResult)
        {
            if (_testResults == null)
            {
                // initialize list
                _testResults = new List<TestResult>();
            }

            _testResults.Add(testResult);
        }

        public virtual bool CanRun
        {
            get
            {
                return Enabled;
            }

        }

        public bool IsIncludeInReport
        {
            get { return _isIncludeInReport; }
            protected set
            {
                _isIncludeInReport = value;
            }
        }

        /// <summary>
        /// Fix this test case.
        /// </summary>
        /// <return>Fix result.</return>
        public virtual bool FixIt()
        {
            return false;
        }

        #region Process Global Test Result
        /// <summary>
        /// Global results are consulted by ProcessGlobalResults only once a result ID is set.
        /// </summary>
        public void AddGlobalResult(ReDefineResult reDefResult)
        {
            g_testResults.Add(reDefResult);
        }

        /// <summary>
        /// Only the result ID, status, description and recommendation are taken; the raw value is
        /// left as it is.
        /// </summary>
        public void SelectTestResult(TestResult testResult)
        {
            // finally select a matching result and apply to description
            _resultID = testResult.ResultID;
            _status = testResult.Status;
            _description = testResult.Description;
            _recommendation = testResult.Recommendation;
        }

        /// <summary>
        /// Inserts or overwrites the pair in the process-wide ValueContainer dictionary, so every
        /// test that reads that key sees it. The key is recorded for removal on the next Reset,
        /// possibly more than once, and removing an absent key does nothing.
        /// </summary>
        public void SelectGlobalReDefineResult(ReDefineResult reDefResult)
        {
            Dictionary<string, string> reDefList = ValueContainer.Instance.Container;

            if (reDefList.ContainsKey(reDefResult.ReDefKey))
            {
                reDefList[reDefResult.ReDefKey] = reDefResult.ReDefValue; 
            }
            else
            {
                reDefList.Add(reDefResult.ReDefKey, reDefResult.ReDefValue);
            }

            _reDefineKey.Add(reDefResult.ReDefKey);
        }

        /// <summary>
        /// Reads a value that any test may have redefined; returns null when the key was never set.
        /// </summary>
        public string GetGlobalReDefineResult(string name)
        {
            string result = null;
            Dictionary<string, string> reDefList = ValueContainer.Instance.Container;
            if (reDefList == null)
            {
                return null;
            }

            reDefList.TryGetValue(name, out result);

            return result;
        }

        /// <summary>
        /// Exact matches win over the wildcard. Each result is first compared with the raw value
        /// ignoring case, and the first result whose Value is "*" is chosen only if none matches.
        /// With results "yes" and "*", a raw value "YES" selects the first and "no" selects the
        /// wildcard. Returns false when there are no results, no raw value or no match, leaving the
        /// reset defaults in place.
        /// </summary>
        public bool ProcessTestResults()
        {
            if (_testResults == null)
            {
                return false;
            }

            if (_rawValue == null)
            {
                return false;
            }

            // find result where Result.Value = RawValue OR Result.Value = "*"
            // move onto next result where Result.Value = RawValue
            foreach (TestResult result in _testResults)
            {
                if (string.Compare(result.Value, _rawValue, true) == 0)
                {
                    SelectTestResult(result);
                    return true;
                }
            }

            foreach (TestResult result in _testResults)
            {
                if (result.Value == "*")
                {
                    SelectTestResult(result);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike test results, every global result whose ResultID equals _resultID (ignoring case)
        /// is applied in list order, so a later one with the same key overwrites an earlier one.
        /// The first "*" entry is used only when none matched. Reset sets _resultID to
        /// "#error.business.no_test_result", so global results registered under that ID apply when
        /// no test result matched. The method returns true whenever _resultID is set, whether or
        /// not anything matched.
        /// </summary>
        public bool ProcessGlobalResults()
        {
            if (g_testResults == null)
            {
                return false;
            }

            if (_resultID == null)
            {
                return false;
            }

            bool checkRef = false;

            foreach (ReDefineResult result in g_testResults)
            {
                if (string.Compare(result.ResultID, _resultID, true) == 0)
                {
                    SelectGlobalReDefineResult(result);
                    checkRef = true;
                }
            }

            if (checkRef)
            {
                return true;
            }

            // just do once
            foreach (ReDefineResult result in g_testResults)
            {
                if (result.ResultID == "*")
                {
                    SelectGlobalReDefineResult(result);
                    return true;
                }
            }

            return true;
        }
        #endregion

        #region Properties
        public string TestId
        {
            get { return _testId; }
        }

        public string TestName
        {
            get { return _testName; }
        }

        public string HelpId
        {
            get { return _helpId; }
        }

        public string GroupId
        {
            get { return _groupId; }
        }

        /// <summary>
        /// Called from GetValue or Import to flag a failure; Run then skips result matching and
        /// reports Fail with this text. An empty info gives "Internal Error" and "timeout" gives
        /// "Internal Error (timeout)"; info must not be null because its Length is read.
        /// </summary>
        public void InternalError(string info)
        {
            Logger.Trace(String.Format("Test.InternalError: '{0}'", info));
            string prefix = "Internal Error";

            _internalErrorText = info.Length == 0 ? prefix : String.Format("{0} ({1})", prefix, info);

            _internalError = true;
            _rawValue = "error";
        }

        /// <summary>
        /// The getter shows "?" while the value is unset, but ProcessTestResults reads the field
        /// itself, so an unset value never matches a result of "?".
        /// </summary>
        public string RawValue
        {
            get
            {
                if (_rawValue == null)
                {
                    return "?";
                }
                else
                {
                    return _rawValue;
                }
            }
            set
            {
                _rawValue = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// A null property name tells listeners that every property may have changed.
        /// </summary>
        private void NotifyChanges()
        {
            OnPropertyChanged(null);
        }

        public TestStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Compares with the field, so right after Reset every test is Unknown.
        /// </summary>
        public override bool Is(TestStatus status)
        {
            return status == _status;
        }

        public string Description
        {
            // Falls back to "?" while no description is set, whereas Recommendation falls back to
            // an empty string.
            get { return _description != null ? _description : "?"; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        public string Recommendation
        {
            get { return _recommendation != null ? _recommendation : string.Empty; }
        }

        public int ErrorCode { get; set; }

        #region Help Url
        /// <!--Link to the Online Help for the test.  
        /// Includes additional query strings in order to identify the test and to 
        /// provide a callback URL for the Online Help to query the XML Remediation 
        /// Help for additional information.-->
        public string HelpUrl
        {
            get
            {
                // Uses the help ID when one is set and the test ID otherwise, appended directly to
                // the configured endpoint.
                return string.Format("{0}{1}", LinksConfig.OnlineHelpEndPoint, _helpId == null ? _testId : _helpId);
            }
        }

        /// <summary>
        /// Builds exactly the same string as HelpUrl.
        /// </summary>
        public string RphUrl
        {
            get
            {
                return string.Format("{0}{1}", LinksConfig.OnlineHelpEndPoint, _helpId == null ? _testId : _helpId);
            }
        }

        public string xmlID
        {
            get
            {
                return GetXmlID(this._testId);
            }
        }

        /// <summary>
        /// For example, ID "42" gives "#test.42".
        /// </summary>
        protected static string GetXmlID(string id)
        {
            return string.Format("#test.{0}", id);
        }
        #endregion
        #endregion

        #region Variable Support
        /// <summary>
        /// Per-test name/value store created on the first SetVariable; ReplaceVariables substitutes
        /// these values into the description and recommendation.
        /// </summary>
        Dictionary<string, string> _variables;

        /// <summary>
        /// A null value is stored as an empty string, so its placeholder is removed from the text
        /// rather than left in place. Setting an existing name overwrites its value.
        /// </summary>
        public void SetVariable(string name, string value)
        {
            Logger.Trace(String.Format("Test.SetVariable: '{0}' = '{1}'", name, value));
            if (value == null)
            {
                value = string.Empty;
            }

            if (_variables == null)
            {
                _variables = new Dictionary<string, string>();
                _variables.Add(name, value);
            }
            else if (_variables.ContainsKey(name))
            {
                _variables[name] = value;
            }
            else
            {
                _variables.Add(name, value);
            }
        }

        public string GetVariable(string name)
        {
            string result = null;
            if (_variables == null)
            {
                return null;
            }

            _variables.TryGetValue(name, out result);

            return result;
        }

        public string Export(string name)
        {
            string result = String.Format("$name{0}{1}", SEP_1, name);

            if (_variables != null)
            {
                foreach (KeyValuePair<string, string> pair in _variables)
                {
                    result += String.Format("{0}{1}{2}{3}", SEP_2, pair.Key, SEP_1, pair.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Splits on SEP_2 and each piece on its first SEP_1, so every piece must contain SEP_1;
        /// otherwise Substring gets a length of -1 and throws. "$name" is skipped, "$value" becomes
        /// the raw value, a non-empty "$error" flags an internal error, and any other name is
        /// stored as a variable.
        /// </summary>
        public virtual void Import(string data)
        {
            string[] values = data.Split(SEP_2);

            foreach (string unsplit in values)
            {
                int sepIndex = unsplit.IndexOf(SEP_1);

                string name = unsplit.Substring(0, sepIndex);
                string value = unsplit.Substring(sepIndex + 1);
                switch (name)
                {
                    case "$name":
                        continue;
                    case "$value":
                        RawValue = value;
                        continue;
                    case "$error":
                        if (value.Length > 0)
                        {
                            InternalError(value);
                        }
                        continue;
                    default: SetVariable(name, value);
                        break;
                }
            }
        }

        /// <summary>
        /// Each variable is substituted in three syntaxes, in this order: the runPropertyURI and
        /// rfsPropertyURI references named by its key, then %(key). With value = "42", "Found
        /// %(value)" becomes "Found 42". Null text returns null, and the text is returned unchanged
        /// when there are no variables.
        /// </summary>
        private string ReplaceVariables(string data)
        {
            if (data == null)
            {
                return null;
            }

            if (_variables == null)
            {
                return data;
            }
            string find;

            foreach (KeyValuePair<string, string> pair in _variables)
            {
                // Enable users to access the variables/properties of other tests by referring to the properties with this particular syntax: 
                // %(runPropertyURI='property URI')
                // For example, '#test.OFFICE+P.language'

                ReplaceVariable(ref data, "%(runPropertyURI='{0}'", ')', pair.Key, pair.Value);

                // Information needs to be shared back to the Test Framework that will be sent back to the service for incorporation into the report, to ensure consistency between the report and what the user sees.
                // %(rfsPropertyURI)
                ReplaceVariable(ref data, "%(rfsPropertyURI='{0}'", ')', pair.Key, pair.Value);

                find = string.Format("%({0})", pair.Key);
                data = data.Replace(find, pair.Value);
            }

            return data;
        }

        /// <summary>
        /// Replaces every occurrence of the formatted prefix, up to and including the next ')',
        /// with value, searching again from the start after each replacement. Each occurrence must
        /// be followed by a ')', since the removal length is computed from that index. For key "x"
        /// and value "5", "a %(runPropertyURI='x') b" becomes "a 5 b".
        /// </summary>
        private string ReplaceVariable(ref string data, string format, char end, string name, string value)
        {
            string find = string.Format(format, name);

            int index;
            do
            {
                index = data.IndexOf(find);

                if (index > -1)
                {
                    int endIndex = data.IndexOf(')', index + find.Length);
                    data = data.Remove(index, endIndex - index + 1);
                    data = data.Insert(index, value);
                }
            } while (index >= 0);

            return data;
        }

        /// <summary>
        /// Picks a unit list and base for Format.FormatNumeric from _dataType: bytes step by 1024,
        /// while rates, times and frequencies step by 1000. Default and any other type return the
        /// raw value unformatted.
        /// </summary>
        private string FormatValue()
        {
            switch (_dataType)
            {
                case DataType.Default:
                    // no formatting
                    return _rawValue;
                case DataType.BPS:
                    // formatting bit per second
                    return Format.FormatNumeric(_rawValue, "bps,kbps,Mbps", 1000, 1);
                case DataType.MS:
                    // Milliseconds or seconds
                    return Format.FormatNumeric(_rawValue, "ms,s", 1000, 1);
                case DataType.Frequency:
                    // formatting frequency
                    return Format.FormatNumeric(_rawValue, "Hz,kHz,MHz,GHz", 1000, 1);
                case DataType.Bytes:
                    // formatting bytes
                    return Format.FormatNumeric(_rawValue, "bytes,KB,MB,GB", 1024, 1);
                default:
                    return _rawValue;
            }
        }

        /// <summary>
        /// The variables are set before substitution so that %(value), %(errorParameter1) and
        /// %(errorParameter2) resolve; null error parameters become empty strings through
        /// SetVariable.
        /// </summary>
        private void ReplaceVariables()
        {
            // Enable users to access the variables/properties of the test by referring to the properties with this particular syntax: %(value)
            SetVariable("value", FormatValue());
            SetVariable("errorParameter1", _errorParameter1);
            SetVariable("errorParameter2", _errorParameter2);
            _description = ReplaceVariables(_description);
            _recommendation = ReplaceVariables(_recommendation);
        }

        protected void ReplaceVariablesWrapper()
        {
            ReplaceVariables();
        }
        #endregion
        /// <summary>
        /// Clears the previous run's outcome and removes every key this test wrote into the shared
        /// ValueContainer, so stale redefinitions do not carry over into other tests. The result ID
        /// becomes a placeholder rather than null, so ProcessGlobalResults still runs when no test
        /// result matches.
        /// </summary>
        public override void Reset()
        {
            _rawValue = null;
            _internalError = false;
            _status = TestStatus.Unknown;
            _description = null;
            _recommendation = null;
            _resultID = "#error.business.no_test_result";
                
            Dictionary<string, string> reDefList = ValueContainer.Instance.Container;
            for (int i = 0; i < _reDefineKey.Count; i++)
            {
                reDefList.Remove(_reDefineKey[i]);
            }
            NotifyChanges();
        }

        public override void Run()
        {
            Logger.Enter(string.Format("Test.Run - Running test '{0}'" , _title));
            TestCaseState = TestCaseState.Running;
            try
            {
                // A disabled test skips all work and just reports Unknown status.
                if (Enabled)
                {
                    Reset();
                    // Timing covers only GetValue, the interval between iStart and iMiddle.
                    int iStart, iMiddle, iRunTime;
                    // Start timer
                    iStart = Environment.TickCount;
                    // Get value 
                    GetValue();
                    Logger.Trace(String.Format("GetValue => '{0}'", _rawValue));
                    iMiddle = Environment.TickCount;

                    // An internal error raised during GetValue skips matching and defaults, but
                    // variables are still substituted.
                    if (!CheckInternalError())
                    {
                        // Process raw value with test result
                        ProcessValue();
                        // add default values if needed.
                        ManageDefaultValues();
                    }

                    // Replace values if necessary
                    ReplaceVariables();

                    Logger.Trace(String.Format("Description => '{0}'", _description));

                    // Calculate execution time
                    iRunTime = iMiddle - iStart;
                    string testExecTime = Format.FormatMilliseconds(iRunTime);

                    Logger.Trace(string.Format("Test completed after {0}", testExecTime));

                    // Dispatch, Executed and the change notification happen only after the
                    // description and recommendation are final.
                    InterveneDispatcher.Current.Dispatch(this);

                    OnExecuted();

                    NotifyChanges();
                }
                else
                {
                    Status = TestStatus.Unknown;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and replaced by a generic description instead of being
                // rethrown; the status stays as it was when the exception occurred.
                Logger.Error("Test.Run(): exception message = " + e.Message);
                _description = Core.Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_COMPLETE_TEST;
                NotifyChanges();
            }
            finally
            {
                TestCaseState = TestCaseState.RunningDone;
            }
            // The lower-cased name returned by DeclaredName picks the shared counter; a name
            // outside these six increments none.
            switch (_status.DeclaredName().ToLower())
            {
                case "info": numInfo++; break;
                case "pass": numPass++; break;
                case "warning": numWarning++; break;
                case "alert": numAlert++; break;
                case "fail": numFail++; break;
                case "unknown": numUnknown++; break;
            }

            Logger.Leave("Test.Run");
        }

        /// <summary>
        /// Replaces the raw value "error" set by InternalError with "internal_error" and reports
        /// Fail with the stored error text and no recommendation. Returns whether this happened.
        /// </summary>
        private bool CheckInternalError()
        {
            if (_internalError)
            {
                RawValue = "internal_error";
                _status = TestStatus.Fail;
                _description = _internalErrorText;
                _recommendation = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The description falls back from the matched result to the default description, then to
        /// "%(value)", which ReplaceVariables later turns into the formatted raw value. With the
        /// Default data type, a raw value "42" with no matching result and no default gives the
        /// description "42".
        /// </summary>
        private void ManageDefaultValues()
        {
            // if raw result is null, use default description and
            // recommendation
            if (_description == null)
            {
                _description = _defaultDescription;
            }

            if (_recommendation == null)
            {
                _recommendation = _defaultRecommendation;
            }

            if (_description == null)
            {
                _description = "%(value)";
            }
        }

        // abstract methods for the details of running the test
        protected virtual void GetValue()
        {
        }

        /// <summary>
        /// Test results are matched before global results because global matching keys on the
        /// result ID the first step selects. The finally block marks ProcessResultDone even if
        /// matching throws.
        /// </summary>
        protected virtual void ProcessValue()
        {
            try
            {
                // try to find a result different from the default result
                ProcessTestResults();

                // If Global Replace Result defined, find the replaced value
                ProcessGlobalResults();
            }
            finally
            {
                TestCaseState = TestCaseState.ProcessResultDone;
            }
        }

        /// <summary>
        /// Runs Test for Unit testing entry point
        /// This method runs GetValue, ProcessValue, ManageDefaultValues and ReplaceVariables
        /// Corresponding to method call in run() method
        /// </summary>
        internal void UnitTestRun(bool runGetValue)
        {
            // Follows Run's sequence but without Reset, internal-error checking, timing, dispatch,
            // events or status counters; passing false lets a preset raw value be processed.
            if (runGetValue)
            {
                GetValue();
            }
            ProcessValue();
            ManageDefaultValues();
            ReplaceVariables();
        }
    }
}
