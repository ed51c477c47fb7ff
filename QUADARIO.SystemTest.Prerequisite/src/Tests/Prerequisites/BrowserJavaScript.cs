/*
 * Checks whether Active Scripting is disabled in the Internet Explorer security zones that would
 * run the platform's pages, and can switch it back on. GetValue picks the hive (HKCU or HKLM, by
 * policy), derives candidate domains from a configured or connection-dependent URL, and reads the
 * scripting value of four zones. It then judges the domain's page by the trusted-sites zone or the
 * internet zone. DoRepair acts on the RawValue left by GetValue and writes the fixed value into
 * the one disabled zone, and only when the hive is HKCU. The injected providers replace the static
 * data sources and supply the repair logger.
 */
using System;
using System.Diagnostics;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Utils;
using QUADARIO.SystemTest.AutoFix;
using Microsoft.Win32;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
	[Eikon4RequiredAttribute]
	public class BrowserJavaScript : Test, IAutoFixable, IAutoFixDataConsumer
	{
		/// <summary>
		/// Name of the value read in each zone key; the checks treat 3 as disabled and 1 as prompt.
		/// </summary>
		private const string DWORD_FOR_ACTIVE_SCRIPTING = "1400";
		/// <summary>
		/// Value that RepairBrowserJavaScript writes; 0 trips neither the disabled nor the prompt
		/// check.
		/// </summary>
		private const int _fixedValue = 0;
		/// <summary>
		/// Set through SetAutoFixProvider; DoRepair dereferences it on every path except the one
		/// that finds nothing to fix.
		/// </summary>
		private IAutoFixProvider _autoFixProvider;
		/// <summary>
		/// Null means the four accessors below fall back to the static Engine, Kobra and
		/// SystemTestProxy sources.
		/// </summary>
		private IAutoFixDataProvider _dataProvider;

		/// <summary>
		/// Holds "HKCU" or "HKLM" once GetValue has run; while it is still empty, every reader
		/// takes the HKLM branch.
		/// </summary>
		string rootKey = "";

		public BrowserJavaScript()
		{
			Init();
		}

		public void Init()
		{
			_title = Messages.Messages.TESTMSG_DC_TITLE_TEST_37;
			_groupId = "#group.prerequisites.software";
			_testId = "37";
			_defaultDescription = null;
			_defaultRecommendation = "";
			_groupName = "Prerequisites";

			CreateResultsList();
		}

		/// <summary>
		/// This and the next three virtual accessors prefer the injected data provider and fall
		/// back to static sources when none is set.
		/// </summary>
		protected virtual bool IsSsoEnabled()
		{
			if (_dataProvider != null)
			{
				return _dataProvider.IsSsoEnable();
			}

			return Engine.IsSsoEnabled;
		}
		
		protected virtual string GetKobraConfigProperty(string name)
		{
			if (_dataProvider != null)
			{
				return _dataProvider.GetSettingValue(name);
			}

			return Kobra.GetKobraConfigPropertyValue(name);
		}
		
		protected virtual string CpUrlToHttpUrl(string cpUrl)
		{
			if (_dataProvider != null)
			{
				return _dataProvider.CpUrlToHttpUrl(cpUrl);
			}

			return Kobra.CpUrlToHttpUrl(cpUrl);
		}
		
		protected virtual string GetConnectionType()
		{
			if (_dataProvider != null)
			{
				return _dataProvider.GetValue("ConnectionType");
			}

			return SystemTestProxy.Instance.EikonDMInfo.ConnectionType;
		}
		
		protected override void GetValue()
		{
			try
			{
				// get test url from the kobra config property and convert it to an http url
				string sUrl = "";
				string sDomains = "";
				// The hive must be chosen before any zone read, because GetActiveScriptingStatus
				// and HasDomainInTrustedZone branch on rootKey.
				rootKey = GetRootKeyForInternetSetting();
				bool isSsoMode = IsSsoEnabled();
				if(isSsoMode == true)
				{
					string mpurl = string.Empty;
					// In SSO mode the domain comes from configuration; an empty setting gives an
					// empty domain list, and the internet zone then decides.
					sUrl = GetKobraConfigProperty("COMMON/WEBSERVICES/URL/RSTSERVER/TSG");
					if (sUrl != "")
					{
						mpurl = CpUrlToHttpUrl(sUrl);
						sDomains = ExtractHttpUrl(mpurl);
					}
					else
					{
						sDomains = "";
					}
				}
				else
				{
					// If SSO is disabled, the url to test depends on the connection type, not on the config file.
					string tmpUrl = string.Empty;
					string connection = GetConnectionType();
					// A null connection type throws here, and the catch below reports
					// unableToRetrieveDataError.
					if(connection.ToLower() == "mpls")
						tmpUrl = "https://amers1-test.platform-private.example/";
					else
						tmpUrl = "https://amers1-test.platform.example/";
					sDomains = ExtractHttpUrl(tmpUrl);
				}

				// A missing zone key yields -1, which counts as neither disabled nor prompt.
				int computerIEscriptingStatus = GetActiveScriptingStatus("computer");
				int internetIEscriptingStatus = GetActiveScriptingStatus("internet");
				int intranetIEscriptingStatus = GetActiveScriptingStatus("intranet");
				int trustedsiteIEscriptingStatus = GetActiveScriptingStatus("trusted");

				string sWhichZone = "";
				
				// Check active scripting for zone My computer
				if (computerIEscriptingStatus == 3)
				{
					RawValue = "COMPUTER_DISABLED";
					return;
				}

				// Check active scripting for zone intranet
				if (intranetIEscriptingStatus == 3)
				{
					RawValue = "INTRANET_DISABLED";
					return;
				}
				
				// Check active scripting for zone for sites in trusted
				if (HasDomainInTrustedZone(sDomains))
				{
					if (trustedsiteIEscriptingStatus == 3)
					{
						RawValue = "TRUSTEDSITE_DISABLED";
						return;
					}
					sWhichZone = "trusted";
				}
				else
				{
					if (internetIEscriptingStatus == 3)
					{
						RawValue = "INTERNET_DISABLED";
						return;
					}
					sWhichZone = "internet";
				}

				if (sWhichZone == "trusted")
				{
					// A prompt in the intranet zone or in the deciding zone gives Prompt; any
					// other value, including -1, gives Enabled.
					if ((intranetIEscriptingStatus == 1) || (trustedsiteIEscriptingStatus == 1))
					{
						RawValue = "Prompt";
					}
					else
					{
						RawValue = "Enabled";
					}
				}
				else
				{
					if ((intranetIEscriptingStatus == 1) || (internetIEscriptingStatus == 1))
					{
						RawValue = "Prompt";
					}
					else
					{
						RawValue = "Enabled";
					}
				}

			}
			catch (Exception ex)
			{
				// Any failure, such as a null registry key, is logged and mapped to the SetupError
				// result.
				Logger.Error("BrowserJavaScript.GetValue(): error = " + ex.Message);
				RawValue = "unableToRetrieveDataError";
			}
		}

		/// <summary>
		/// RawValue is later looked up among these keys.
		/// </summary>
		private void CreateResultsList()
		{
			AddTestResult(new TestResult("ENABLED", "test.37.pass", TestStatus.Pass, "Enabled",null));
			AddTestResult(new TestResult("PROMPT", "test.37.pass", TestStatus.Pass, "Prompt",null));
			AddTestResult(new TestResult("COMPUTER_DISABLED", "test.37.error", TestStatus.Error, "Active scripting is disabled for the \"My computer\" zone.",null));
			AddTestResult(new TestResult("INTRANET_DISABLED", "test.37.error", TestStatus.Error, "Active scripting is disabled for the \"Local intranet\" zone.",null));
			AddTestResult(new TestResult("TRUSTEDSITE_DISABLED", "test.37.error", TestStatus.Error, "Active scripting is disabled for the \"Trusted sites\" zone.",null));
			AddTestResult(new TestResult("INTERNET_DISABLED", "test.37.error", TestStatus.Error, "Active scripting is disabled for the \"Internet\" zone.",null));
			AddTestResult(new TestResult("unableToRetrieveDataError", "tr.error.unable_to_retrieve_data", TestStatus.SetupError, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA,null));
		}

		private string ExtractHttpUrl(string httpURL)
		{
			// Extract the domain form the HTTP string

			string ret = "";
			int start = httpURL.IndexOf("://",0) + 3;
			int end = httpURL.IndexOf('/', start);
			if (end == -1)
				end = httpURL.Length;

			string url = httpURL.Substring(start, end - start);
			string[] tmpArray = url.Split('.');
			string tmpURL = "." + tmpArray[tmpArray.Length - 1];
			if (tmpArray.Length > 2)
			{
				// Walking from the second-to-last label toward the first extends the suffix one
				// label at a time, e.g. "b.c", then "a.b.c".
				for (int i = (tmpArray.Length - 2); i >= 0; i--)
				{
					tmpURL = tmpArray[i] + tmpURL;
					if (ret != "")
						ret = ret + "|" + tmpURL;
					else
						ret = tmpURL;
					tmpURL = "." + tmpURL;
				}
			}
			else
				ret = ret + url;

			return ret;
		}

		/// <summary>
		/// Returns the zone's value converted to int; a missing value converts from null to 0,
		/// while a missing key or an unknown zone name gives -1.
		/// </summary>
		private int GetActiveScriptingStatus(string zone)
		{
			//Zones: 0 - My computer, 1 - intranet, 2 - trusted, 3 - internet

			if (zone.ToLower() == "computer")
			{
				RegistryKey myReg;
				// Only "HKCU" selects the current-user hive; any other rootKey, including the
				// empty initial value, reads HKLM.
				if (rootKey == "HKCU")
				{
					myReg = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\0");
				}
				else
				{
					myReg = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\0");
				}
				
				if (myReg != null)
				{
					int val = Convert.ToInt32(myReg.GetValue(DWORD_FOR_ACTIVE_SCRIPTING));
					return val;
				}
				return -1;
			}
			else if (zone.ToLower() == "internet")
			{
				RegistryKey myReg;
				if (rootKey == "HKCU")
				{
					myReg = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\3");
				}
				else
				{
					myReg = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\3");
				}
				
				if (myReg != null)
				{
					int val = Convert.ToInt32(myReg.GetValue(DWORD_FOR_ACTIVE_SCRIPTING));
					return val;
				}
				return -1;
			}
			else if (zone.ToLower() == "intranet")
			{
				RegistryKey myReg;
				if (rootKey == "HKCU")
				{
					myReg = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\1");
				}
				else
				{
					myReg = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\1");
				}
				
				if (myReg != null)
				{
					int val = Convert.ToInt32(myReg.GetValue(DWORD_FOR_ACTIVE_SCRIPTING));
					return val;
				}
				return -1;
			}
			else if (zone.ToLower() == "trusted")
			{
				RegistryKey myReg;
				if (rootKey == "HKCU")
				{
					myReg = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\2");
				}
				else
				{
					myReg = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\2");
				}
				
				if (myReg != null)
				{
					int val = Convert.ToInt32(myReg.GetValue(DWORD_FOR_ACTIVE_SCRIPTING));
					return val;
				}
				return -1;
			}
			return -1;
		}

		/// <summary>
		/// A policy value of 0 or a missing value selects HKCU, and any nonzero value selects HKLM.
		/// A missing policy key leaves myReg null, and the resulting exception also selects HKCU.
		/// </summary>
		private string GetRootKeyForInternetSetting()
		{
			try
			{
				RegistryKey myReg = Registry.LocalMachine.OpenSubKey(@"Software\Policies\Microsoft\Windows\CurrentVersion\Internet Settings");

				int val = Convert.ToInt32(myReg.GetValue("Security_HKLM_only"));
				if (val == 0)
					return "HKCU";
				else
					return "HKLM";
			}
			catch
			{
				return "HKCU";
			}
		}

		/// <summary>
		/// Returns true at the first ZoneMap domain subkey whose name contains a candidate domain
		/// (case-insensitive substring), provided that subkey or one of its host subkeys has a
		/// nonzero http or https value. An empty list, a missing Domains key or no subkeys gives
		/// false.
		/// </summary>
		private bool HasDomainInTrustedZone(string domainList)
		{
			bool bSucceed = false;

			if (domainList.Length == 0)
			{
				return bSucceed;
			}
			
			// Candidates arrive "|"-joined from ExtractHttpUrl, e.g. "b.c|a.b.c".
			string[] domainsToVerify = domainList.ToLower().Split('|');
			RegistryKey myReg;
			if (rootKey == "HKCU")
			{
				myReg = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\Domains");
			}
			else
			{
				myReg = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\Domains");
			}
			
			if (myReg != null)
			{
				if (myReg.SubKeyCount > 0)
				{
					string[] subKeyNames = myReg.GetSubKeyNames();
					foreach (String domain in subKeyNames)
					{
						foreach (String eikonDomain in domainsToVerify)
						{
							// A substring test, so a subkey named "b.c" matches the candidate
							// "b.c", and so would any longer name that contains it.
							if (domain.ToLower().Contains(eikonDomain.ToLower()))
							{

								if (rootKey == "HKCU")
								{
									RegistryKey myUnderReg = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\Domains\" + domain);
								
									// The key for a domain and its host subkeys are read; a nonzero
									// https or http value is treated as a trusted-zone mapping without
									// checking which zone number it names.
									int val = Convert.ToInt32(myUnderReg.GetValue("https"));
									if (val != 0)
									{
										return true;
									}

									val = Convert.ToInt32(myUnderReg.GetValue("http"));
									if (val != 0)
									{
										return true;
									}

									foreach (String host in myUnderReg.GetSubKeyNames())
									{
										RegistryKey hostReg = myUnderReg.OpenSubKey(host);
										if (Convert.ToInt32(hostReg.GetValue("https")) != 0 || Convert.ToInt32(hostReg.GetValue("http")) != 0)
										{
											return true;
										}
									}
								}
								else
								{
									// Mirrors the HKCU branch against HKLM.
									RegistryKey myUnderReg = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\Domains\" + domain);
								
									int val = Convert.ToInt32(myUnderReg.GetValue("https"));
									if (val != 0)
									{
										return true;
									}

									val = Convert.ToInt32(myUnderReg.GetValue("http"));
									if (val != 0)
									{
										return true;
									}

									foreach (String host in myUnderReg.GetSubKeyNames())
									{
										RegistryKey hostReg = myUnderReg.OpenSubKey(host);
										if (Convert.ToInt32(hostReg.GetValue("https")) != 0 || Convert.ToInt32(hostReg.GetValue("http")) != 0)
										{
											return true;
										}
									}
								}
							}
						}
					}
				}
				else
				{
					return bSucceed;
				}
			}
			return false;
		}

		/// <summary>
		/// Always writes under HKCU, whatever rootKey says, and an unrecognised zone name falls
		/// back to zone 0. The key is opened writable; if it is missing, SetValue throws and
		/// DoRepair reports Failed.
		/// </summary>
		protected virtual void RepairBrowserJavaScript(string zone)
		{
			RegistryKey inetsetting;
			switch (zone)
			{
				case "computer":
					inetsetting = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\0", true);
					break;

				case "intranet":
					inetsetting = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\1", true);
					break;

				case "trusted":
					inetsetting = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\2", true);
					break;

				case "internet":
					inetsetting = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\3", true);
					break;

				default:
					inetsetting = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\0", true);
					break;
			}

			inetsetting.SetValue(DWORD_FOR_ACTIVE_SCRIPTING, _fixedValue, RegistryValueKind.DWord);
		}

		/// <summary>
		/// Re-reads the hive policy rather than using rootKey, so DoRepair works even when fixOnly
		/// skipped GetValue.
		/// </summary>
		protected virtual string GetHiveKey()
		{
			return GetRootKeyForInternetSetting();
		}

		#region IAutoFixable Members


		/// <summary>
		/// With fixOnly true, the RawValue from an earlier GetValue is reused. Nothing to fix
		/// returns Disable, a prior read error returns Error, an HKLM hive returns
		/// NoEnoughPrivilege, and otherwise the single zone named by RawValue is repaired.
		/// </summary>
		public IAutoFixResult DoRepair(bool fixOnly = false)
		{
			if (!fixOnly)
			{
				GetValue();
			}

			if (RawValue.Equals("Enabled") || RawValue.Equals("Prompt"))
			{
				return new AutoFixResult() { Status = AutoFixStatus.Disable };
			}

			var autoFixLogger = _autoFixProvider.Get<IAutoFixLogger>("Logger");

			if (RawValue.Equals("unableToRetrieveDataError"))
			{
				autoFixLogger.LogError(_title, "ErrorOccurred", "An error occurred before fix registry");
				return new AutoFixResult() { Status = AutoFixStatus.Error };
			}

			string computerKey = GetHiveKey();
			if (computerKey == "HKCU")
			{
				int oldValue;
				try
				{
					// Placeholder value replaced in every branch below before it is logged.
					oldValue = 3;

					if (RawValue.Equals("COMPUTER_DISABLED"))
					{
						oldValue = GetActiveScriptingStatus("computer");
						RepairBrowserJavaScript("computer");
					}
					else if (RawValue.Equals("INTRANET_DISABLED"))
					{
						oldValue = GetActiveScriptingStatus("intranet");
						RepairBrowserJavaScript("intranet");
					}
					else if (RawValue.Equals("TRUSTEDSITE_DISABLED"))
					{
						oldValue = GetActiveScriptingStatus("trusted");
						RepairBrowserJavaScript("trusted");
					}
					else
					{
						// This branch handles INTERNET_DISABLED and any other raw value not
						// matched above.
						oldValue = GetActiveScriptingStatus("internet");
						RepairBrowserJavaScript("internet");
					}
					// Records the value name together with its value before and after the write.
					autoFixLogger.Log(_title, DWORD_FOR_ACTIVE_SCRIPTING, oldValue.ToString(), _fixedValue.ToString(), "SucceedRepair");

					return new AutoFixResult() { Status = AutoFixStatus.Success };
				}
				catch (Exception ex)
				{
					Logger.Trace(string.Format("Error in BrowserJavascript.DoRepair(), message = [{0}]", ex.Message));
					autoFixLogger.LogError(_title, "FailedRepair", string.Format("Error in BrowserJavascript.DoRepair(), message = [{0}]", ex.Message));
					return new AutoFixResult() { Status = AutoFixStatus.Failed };
				}
			}
			else
			{
				autoFixLogger.LogError(_title, "NotEnoughPermission", "Not enough permissions to fix this registry.");
				return new AutoFixResult() { Status = AutoFixStatus.NoEnoughPrivilege };
			}
		}

		public void SetDataProvider(IAutoFixDataProvider dataProvider)
		{
			_dataProvider = dataProvider;
		}

		#endregion


		#region IAutoFixable Members


		/// <summary>
		/// Each get builds a new description object, and the setter discards what it is given.
		/// </summary>
		public IAutoFixableInfo Info
		{
			get
			{
				return new AutoFixableInfo()
					   {							
							TestId = "4003",
							Title = "IE - Javascript enabled:",
							DefaultDesctiption = "IE - Javascript enabled auto fix status"
					   };
			}

			set { }
		}

		#endregion

		#region IAutoFixable Members


		public void SetAutoFixProvider(IAutoFixProvider autoFixProvider)
		{
			_autoFixProvider = autoFixProvider;
		}

		#endregion
	}
}
