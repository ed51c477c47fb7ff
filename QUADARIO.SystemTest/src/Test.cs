/*
 * Runs one test through a fixed pipeline and exposes its outcome for display. Run clears state,
 * lets a subclass produce a raw value in GetValue, and maps that value to a TestResult by exact
 * case-insensitive match or a "*" fallback. It then applies ReDefineResult entries whose result ID
 * matches into the shared ValueContainer dictionary, fills in defaults, and expands %(name)
 * placeholders from a per-test variable dictionary. Status selects the icon and background brush,
 * and a change notification refreshes bindings. Export and Import carry the variables as text
 * split by control characters.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Media;

using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Utils;


namespace QUADARIO.SystemTest
{
	public class Test : Displayable, INotifyPropertyChanged
	{
		/// <summary>
		/// SEP_1 splits a name from its value and SEP_2 splits pairs; Export("x") with variable a=1
		/// yields "$name", SEP_1, "x", SEP_2, "a", SEP_1, "1".
		/// </summary>
		const char SEP_1 = (char)1;
		const char SEP_2 = (char)2;

		/// <summary>
		/// Created lazily by AddTestResult; while it is null ProcessTestResults returns false and
		/// the status stays Unknown.
		/// </summary>
		List<TestResult> _testResults;

		protected string _testId;
		protected string _groupId;

		protected string _defaultDescription;
		protected string _defaultRecommendation;

		protected bool _internalError;
		protected string _internalErrorText;

		protected string _rawValue;
		protected DataType _dataType;

		protected string _resultID;
		protected TestStatus _status;
		protected string _description;
		/// <summary>
		/// Published as the variables errorParameter1 and errorParameter2 during expansion; null
		/// becomes an empty string there.
		/// </summary>
		protected string _errorParameter1;
		protected string _errorParameter2;
		protected string _recommendation;


		protected string g_resultID;
		protected TestStatus g_status;
		protected string g_description;
		protected string g_recommendation;
        
		public void AddTestResult(TestResult testResult)
		{
			if (_testResults == null)
			{
				_testResults = new List<TestResult>();
			}

			_testResults.Add(testResult);
		}

		/// <summary>
		/// Global redefinitions, matched against _resultID only after a test result has been
		/// selected.
		/// </summary>
		List<ReDefineResult> g_testResults = new List<ReDefineResult>();
		public void AddGlobalResult(ReDefineResult reDefResult)
		{
			g_testResults.Add(reDefResult);
		}

        /// <summary>
        /// Keys this test wrote into the shared container, so Reset can remove them; the list is
        /// never cleared, but removing an absent key from a Dictionary does nothing.
        /// </summary>
        List<string> _reDefineKey = new List<string>();

		/// <summary>
		/// Copies only the result fields; _rawValue is left as it was.
		/// </summary>
		public void SelectTestResult(TestResult testResult)
		{
			this._resultID = testResult.ResultID;
			this._status = testResult.Status;
			this._description = testResult.Description;
			this._recommendation = testResult.Recommendation;
		}

		public void SelectGlobalReDefineResult(ReDefineResult reDefResult)
		{
			
			// The container is reached through a singleton, so the last test to write a key wins.
			Dictionary<string, string> value_dic = ValueContainer.Instance.Container;
            if (value_dic.ContainsKey(reDefResult.ReDefKey))
            {
                value_dic[reDefResult.ReDefKey] = reDefResult.ReDefValue;
            }
            else
            {
                value_dic.Add(reDefResult.ReDefKey, reDefResult.ReDefValue);
            }
            _reDefineKey.Add(reDefResult.ReDefKey);
		}
		public string GetGlobalReDefineResult(string name)
		{
			string value = null;
			Dictionary<string, string> value_dic = ValueContainer.Instance.Container;
			if (value_dic == null) { return null; }
			value_dic.TryGetValue(name, out value);
			return value;
		}

		/// <summary>
		/// Exact matches are searched before wildcards regardless of list order: with values "*"
		/// then "OK" and raw value "ok", the "OK" entry is selected.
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

			foreach (TestResult testResult in _testResults)
			{
                if (String.Compare(testResult.Value, _rawValue, true) == 0)
				{
					SelectTestResult(testResult);
					return true;
				}
			}

			foreach (TestResult testResult in _testResults)
			{
				if (testResult.Value == "*")
				{
					SelectTestResult(testResult);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Every exact match is applied in list order, so a later entry with the same key
		/// overwrites an earlier one; the first "*" entry is used only when nothing matched
		/// exactly.
		/// </summary>
		public bool ProcessGlobalResults()
		{
			if (g_testResults == null)
			{
				return false;
			}
			// Reset sets a sentinel ID, so after a run that selected no result this matches
			// entries registered for that sentinel.
			if (_resultID == null)
			{
				return false;
			}

			bool fullMatch = false;
			foreach (ReDefineResult replResult in g_testResults)
			{
                if (String.Compare(replResult.ResultID, _resultID, true) == 0)
				{
					SelectGlobalReDefineResult(replResult);
					fullMatch = true;
				}
			}

			if (fullMatch) { return true; }

			foreach (ReDefineResult replResult in g_testResults)
			{
				if (replResult.ResultID == "*")
				{
					SelectGlobalReDefineResult(replResult);
					return true;
				}
			}

			// Returns true even when nothing matched; ProcessValue ignores the return value.
			return true;
		}

		// Interface to all self descriptive parameters
		public string TestId { get { return _testId; } }
		public string GroupId { get { return _groupId; } }

		/// <summary>
		/// Run calls Reset first, which clears the flag, so this only takes effect when raised
		/// during GetValue (directly or through Import); CheckInternalError then turns it into a
		/// Fail.
		/// </summary>
		public void InternalError(string info)
		{
			Logger.Trace(string.Format("Test.InternalError: '{0}'", info));

			string msg = "Internal Error";
			_internalErrorText = info.Length == 0 ? msg : string.Format("{0} ({1})", msg, info);
			_internalError = true;
			_rawValue = "error";
		}

		///////////////////////////////////

		// Interface to test result values
		public string RawValue { 
			// An unset value reads as "?".
			get { return _rawValue == null ? "?" : _rawValue; }
			set { _rawValue = value; }
		}
		public TestStatus Status { get { return _status; } }

		public override bool Is(TestStatus status)
		{
			return status == _status;
		}

		public string Description { get { return _description == null ? "?" : _description; } }
		public string Recommendation { get { return _recommendation == null ? "" : _recommendation; } }

		public string HelpUrl { get { return string.Format("https://customers.vendor.example/rph/instl/sliver.aspx?topic={0}&amp;lang=en", _testId); } }
		public string RphUrl { get { return string.Format("cpurl://customers./rph/instl/sliver.aspx?topic={0}&amp;lang=en", _testId); } }
		/// <summary>
		/// A test ID "abc" gives "#test.abc".
		/// </summary>
		public string xmlID { get { return GetXmlID(_testId); } }
		protected static string GetXmlID(string id) { return string.Format("#test.{0}", id); }

		public string GetStatusIcon { get { return StatusIcon.ForTest(_status); } }
		public string GetHelpIcon { get { return StatusIcon.HelpIcon(); } }

		// Test result background
		public System.Windows.Media.Brush GetStaticBackgroundBrushInstance
		{
			get
			{
				// Returns shared static brushes; Alert uses the very same instance as Warning.
				switch (_status)
				{
					case TestStatus.Unknown: return Brush_Unknown;
					case TestStatus.Info: return Brush_Info;
					case TestStatus.Pass: return Brush_Pass;
					case TestStatus.Warning: return Brush_Warning;
					case TestStatus.Alert: return Brush_Alert;
					case TestStatus.Fail: return Brush_Fail;
					default: return null;
				}
			}
		}

		/// <summary>
		/// Builds a new brush on every call, with the same colours as the static ones, so a caller
		/// can modify it without touching other tests.
		/// </summary>
		public System.Windows.Media.Brush GetNewBackgroundBrushInstance
		{
			get
			{
				switch (_status)
				{
					case TestStatus.Unknown: return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
					case TestStatus.Info: return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(192, 192, 255));
					case TestStatus.Pass: return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(171, 255, 171));
					case TestStatus.Warning: return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 252, 232));
					case TestStatus.Alert: return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 252, 232));
					case TestStatus.Fail: return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 230, 230));
					default: return null;
				}
			}
		}
		private static System.Windows.Media.Brush Brush_Unknown = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
		private static System.Windows.Media.Brush Brush_Info = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(192, 192, 255));
		private static System.Windows.Media.Brush Brush_Pass = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(171, 255, 171));
		private static System.Windows.Media.Brush Brush_Warning = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 252, 232));
		/// <summary>
		/// Static initializers run in textual order, so Brush_Warning is already assigned here.
		/// </summary>
		private static System.Windows.Media.Brush Brush_Alert = Brush_Warning;
		private static System.Windows.Media.Brush Brush_Fail = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 230, 230));


		// Notifications
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name)
		{
			// Copying to a local keeps the null check and the invocation consistent if a handler
			// unsubscribes in between.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) { handler(this, new PropertyChangedEventArgs(name)); }
		}
		/// <summary>
		/// A null property name tells bindings that every property may have changed.
		/// </summary>
		private void NotifyChanges() { OnPropertyChanged(null); }

		//////////////////////////////////////

		// Variables

		Dictionary<string, string> _variables;

		public void SetVariable(string name, string value)
		{
			Logger.Trace(string.Format("Test.SetVariable: '{0}' = '{1}'", name, value));

			// Null values are stored as empty strings, so GetVariable returns null only for
			// unknown names.
			if (value == null) { value = ""; }

			if (_variables == null)
			{
				_variables = new Dictionary<string, string>();
				_variables.Add(name, value);
			}
			else
			{
				if (_variables.ContainsKey(name))
				{
					_variables[name] = value;
				}
				else
				{
					_variables.Add(name, value);
				}
			}
		}

		public string GetVariable(string name)
		{
			string value = null;
			if (_variables == null) { return null; }
			_variables.TryGetValue(name, out value);
			return value;
		}

		////////////////////////////
		// Export / Import

		public string Export(string name)
		{
			// Names and values must not contain SEP_1 or SEP_2, or Import will split them
			// differently.
			string data = string.Format("$name{0}{1}", SEP_1, name);
			if (_variables != null)
			{
				foreach (KeyValuePair<string, string> kvp in _variables)
				{
					data += string.Format("{0}{1}{2}{3}", SEP_2, kvp.Key, SEP_1, kvp.Value);
				}
			}
			return data;
		}

		public void Import(string data)
		{
			// "$name" is skipped, "$value" sets the raw value, a non-empty "$error" raises an
			// internal error, and anything else becomes a variable; each token needs a SEP_1 for
			// Substring to succeed.
			string[] toks = data.Split(SEP_2);
			foreach (string tok in toks)
			{
				int pos = tok.IndexOf(SEP_1);
				string name = tok.Substring(0, pos);
				string value = tok.Substring(pos + 1);
				switch (name)
				{
					case "$name": break;
					case "$value": RawValue = value; break;
					case "$error":
						if (value.Length > 0) { InternalError(value); }
						break;
					default: SetVariable(name, value); break;
				}
			}
		}

		////////////////////////////
		// Variable expansion

		string ReplaceVariables(string data)
		{
			if (data == null) { return null; }
			if (_variables == null) { return data; }
			// Each variable is tried in three forms: whole runPropertyURI or rfsPropertyURI
			// expressions up to the next ')', then plain %(name); replacement follows dictionary
			// order, so whether a placeholder inside a value gets expanded depends on that order.
			foreach (KeyValuePair<string, string> kvp in _variables)
			{
				ReplaceVariable(ref data, "%(runPropertyURI='{0}'", ')', kvp.Key, kvp.Value);
				ReplaceVariable(ref data, "%(rfsPropertyURI='{0}'", ')', kvp.Key, kvp.Value);

				string placeHolder = string.Format("%({0})", kvp.Key);
				data = data.Replace(placeHolder, kvp.Value);
			}
			return data;
		}

		/// <summary>
		/// Repeats until no occurrence is left, and always closes at ')'. For data "x
		/// %(runPropertyURI='v' y) z", name v and value 5, the text from the start through ')' is
		/// removed and "5" is inserted, giving "x 5 z".
		/// </summary>
		string ReplaceVariable(ref string data, string format, char end, string name, string value)
		{
			string expr = string.Format(format, name);
			int pos;
			do
			{
				pos = data.IndexOf(expr);
				if (pos > -1)
				{
					int tail = data.IndexOf(')', pos + expr.Length);
					data = data.Remove(pos, tail - pos + 1);
					data = data.Insert(pos, value);
				}
			}
			while (pos >= 0);

			return data;
		}

		////////////////////////////



		// Value formatting
		string FormatValue()
		{
			// Numeric types delegate with a comma-separated unit ladder and step 1000, or 1024 for
			// bytes; Default and unlisted types return the raw string.
			switch (_dataType)
			{
				case DataType.Default: return _rawValue;
				case DataType.BPS: return Utils.Format.FormatNumeric(_rawValue, "bps,kbps,Mbps", 1000, 1);
				case DataType.MS: return Utils.Format.FormatNumeric(_rawValue, "ms,s", 1000, 1);
				case DataType.Frequency: return Utils.Format.FormatNumeric(_rawValue, "Hz,kHz,MHz,GHz", 1000, 1);
				case DataType.Bytes: return Utils.Format.FormatNumeric(_rawValue, "bytes,KB,MB,GB", 1024, 1);
			}

			return _rawValue;
		}


		// Central function expanding variables
		void ReplaceVariables()
		{
			// Set core variables before expansion
			SetVariable("value", FormatValue());
			SetVariable("errorParameter1", _errorParameter1);
			SetVariable("errorParameter2", _errorParameter2);

			// Replace variables in description and recommendation
			_description = ReplaceVariables(_description);
			// Runs after the core variables are set, so %(value) in either text expands to the
			// formatted value.
			_recommendation = ReplaceVariables(_recommendation);
		}

		protected void ReplaceVariablesWrapper()
		{
			ReplaceVariables();
		}

		// Reset test so it can be run again
		public static int numPass=0,numFail=0,numAlert=0,numWarning=0,numInfo=0, numUnknown = 0;
		/// <summary>
		/// These counters are static, shared by every Test and never reset here; Run adds one per
		/// completed run.
		/// </summary>
		public override void Reset()
		{
			_rawValue = null;
			_internalError = false;
			_status = TestStatus.Unknown;
			_description = null;
			_recommendation = null;
            // Sentinel ID so global redefinitions can still match when no test result gets
            // selected.
            _resultID = "#error.business.no_test_result";
			Dictionary<string, string> value_dic = ValueContainer.Instance.Container;
            // Removes the container keys written by this test's earlier runs before the new run.
            for (int i = 0; i < _reDefineKey.Count; i++)
            {
                value_dic.Remove(_reDefineKey[i]);
            }
			NotifyChanges();
		}

		// Run (execute) test
		public override void Run()
		{
			Logger.Enter(string.Format("Test.Run - Running test '{0}'", _title));
			try
			{
				Reset();
				int tickBegin = Environment.TickCount;  

				GetValue();
				Logger.Trace(string.Format("GetValue => '{0}'", _rawValue));

				// Taken right after GetValue, so the logged duration covers value retrieval only;
				// int subtraction still gives the right delta across a TickCount wrap in the
				// default unchecked context.
				int tickValue = Environment.TickCount; 
                
				// On an internal error, result mapping and defaults are skipped and the error text
				// becomes the description.
				if (!CheckInternalError())
				{
					ProcessValue();
					ManageDefaultValues();
				}

				ReplaceVariables();
				Logger.Trace(string.Format("Description => '{0}'", _description)); 
                
				int tickDelta = tickValue - tickBegin;
				string duration = Utils.Format.FormatMilliseconds(tickDelta);
				Logger.Trace(string.Format("Test completed after {0}", duration));

                // Results are written only while submission is on and the watchdog process is
                // alive; once it has exited, its file is deleted.
                if (Engine.IsToSubmitTestResult && SystemTestProxy.Instance.WatchDogProcess != null)
                {
                    if (!SystemTestProxy.Instance.WatchDogProcess.HasExited)
                    {
                        Watchdog.TestResultWatchDog.Instance.WriteOneTestCase(this);
                    }
                    else
                    {
                        Watchdog.TestResultWatchDog.Instance.DeleteWatchDogFile();
                    }
                }

				NotifyChanges();
			}
			catch (Exception ex)
			{
				Logger.Error("Test.Run(): exception message = " + ex.Message);
				// Only the description is replaced; the status keeps its current value and is
				// counted below.
				_description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_COMPLETE_TEST;
                NotifyChanges();
			}

            // Counting goes by the lowercase enum name; statuses outside these six are not
            // counted.
            switch (_status.ToString().ToLower())
            {
                case "info":
                    numInfo++;
                    break;
                case "pass":
                    numPass++;
                    break;
                case "warning":
                    numWarning++;
                    break;
                case "alert":
                    numAlert++;
                    break;
                case "fail":
                    numFail++;
                    break;
                case "unknown":
                    numUnknown++;
                    break;

            }
			Logger.Leave("Test.Run");
		}

		bool CheckInternalError()
		{
			if (_internalError)
			{
				// Overrides the raw "error" set by InternalError and forces a Fail status.
				RawValue = "internal_error";
				_status = TestStatus.Fail;
				_description = _internalErrorText;
				_recommendation = null;
				return true;
			}
			return false;
		}

        void ManageDefaultValues()
        {
            if (_description == null) { _description = _defaultDescription; }
            if (_recommendation == null) { _recommendation = _defaultRecommendation; }
            // Last fallback: with no selected result and no default, raw "42" of type Default ends
            // up as description "42" after expansion.
            if (_description == null) { _description = "%(value)"; }
        }

		// Run - all the way
		protected virtual void GetValue()
		{
		}

		/// <summary>
		/// Subclasses may replace the mapping; the base ignores both return values.
		/// </summary>
		protected virtual void ProcessValue()
		{
			ProcessTestResults();
            ProcessGlobalResults();
		}


		/// <summary>
		/// Skips Reset, timing, the internal-error check, the watchdog, notifications and counters;
		/// passing false lets a caller set RawValue beforehand.
		/// </summary>
		internal void UnitTestRun(bool runGetValue)
		{
			if (runGetValue) { GetValue(); }
			ProcessValue();
			ManageDefaultValues();
			ReplaceVariables();
		}
	}
}
