/*
 * Reads a registry value, compares it with the configured expectation and can write the expected
 * value back. Init copies the settings from a RegistryInfo. GetValue tries three locations in a
 * fixed order: the policy form of the path under HKEY_LOCAL_MACHINE, then the path under
 * HKEY_CURRENT_USER, then under HKEY_LOCAL_MACHINE. The first non-null value is judged by IsValid,
 * and the location that supplied it picks the default description. FixIt writes the expected value
 * under HKEY_CURRENT_USER, falling back to importing a generated .reg file and re-running the
 * test.
 */
using System;
using Microsoft.Win32;
using QUADARIO.SystemTest.Groups;
using System.Xml.Linq;
using QUADARIO.SystemTest.Advisor.Utils;
using System.IO;
using QUADARIO.SystemTest.Advisor.Messages;

namespace QUADARIO.SystemTest.Advisor.Tests
{
    public class RegistryTest : Test
    {
        public RegistryTest() : this(null) {}
        
        /// <summary>
        /// Neither constructor copies the RegistryInfo settings; that happens only in Init.
        /// </summary>
        public RegistryTest(RegistryInfo registryInfo) : base(registryInfo)
        {
        }

        public void Init(TestInfo testInfo)
        {
            base.Init(testInfo);
            // This is a direct cast: a TestInfo of another type throws, while null passes and
            // leaves every setting unchanged.
            RegistryInfo regInfo = (RegistryInfo)testInfo;
            if (regInfo != null)
            {
                Path = regInfo.Path;
                ExpectedValue = regInfo.Value;
                // Name here is the registry value name (InnerName), not a display name. The
                // tooltip shows it as path\name.
                Name = regInfo.InnerName;
                RegType = regInfo.RegType;
                Compare = regInfo.Compare;
                Tooltip = regInfo.Path + "\\" + regInfo.InnerName;
                ExpectedDescription = GetMessageForDescription(regInfo.ExpectedDescription);
                UnexpectedDescription = GetMessageForDescription(regInfo.UnexpectedDescription);
                IsInformative = regInfo.IsInformative;
            }
        }

        private string GetMessageForDescription(string description)
        {
            // Maps "activated" and "deactivated", in any letter case, to message texts. Any other
            // text, empty or null, is returned unchanged.
            if (String.IsNullOrEmpty(description))
            {
                return description;
            }
            if (description.Equals("activated", StringComparison.InvariantCultureIgnoreCase))
            {
                return Messages.Messages.Activated;
            }
            if (description.Equals("deactivated", StringComparison.InvariantCultureIgnoreCase))
            {
                return Messages.Messages.Deactivated;
            }
            return description;
        }

        private TestStatus GetInformativeValue(TestStatus status)
        {
            // An informative test reports Info instead of its pass or fail status, so the
            // FailedStatus suffix added at the end of GetValue is skipped.
            if (IsInformative)
            {
                return TestStatus.Info;
            }
            return status;
        }

        // look for the registry key’s value, and compare it to a predefined value
        protected override void GetValue()
        {
            Status = TestStatus.Running;

            // A policy value wins over user and machine values. The lookup moves to the next
            // location only when the previous one returns null.
            RegValue = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, StrategyPolicyPath, Name, RegistryView.Default);
            if (RegValue == null)
            {
                RegValue = RegistryKeyUtils.GetRegistryValue(RegistryHive.CurrentUser, Path, Name, RegistryView.Default);
                if (RegValue == null)
                {
                    RegValue = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, Path, Name, RegistryView.Default);
                    if (RegValue == null)
                    {
                        // The value is missing in all three locations. No RawValue or Description
                        // is set, only the failed or informative status.
                        Status = GetInformativeValue(FailedStatus);
                    }
                    else
                    {
                        RawValue = RegValue.ToString();
                        if (IsValid(RegValue))
                        {
                            if (!String.IsNullOrEmpty(ExpectedDescription))
                            {
                                Description = ExpectedDescription;
                            }
                            else
                            {
                                // The default texts name the value's source: the machine path
                                // here, the user path in the next branch and the policy path in
                                // the last.
                                Description = Messages.Messages.ControledByLocalIt;
                            }
                            Status = GetInformativeValue(TestStatus.Success);
                        }
                        else
                        {
                            if (!String.IsNullOrEmpty(UnexpectedDescription))
                            {
                                Description = UnexpectedDescription;
                            }
                            else
                            {
                                Description = String.Format(Messages.Messages.ControledByLocalIt_0_Unexpected, Environment.NewLine);
                            }
                            Status = GetInformativeValue(FailedStatus);
                        }
                    }
                }
                else
                {
                    RawValue = RegValue.ToString();
                    if (IsValid(RegValue))
                    {
                        if (!String.IsNullOrEmpty(ExpectedDescription))
                        {
                            Description = ExpectedDescription;
                        }
                        else
                        {
                            Description = Messages.Messages.ControledByEndUser;
                        }
                        Status = GetInformativeValue(TestStatus.Success);
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(UnexpectedDescription))
                        {
                            Description = UnexpectedDescription;
                        }
                        else
                        {
                            Description = String.Format(Messages.Messages.ControledByEndUser_0_Unexpected, Environment.NewLine);
                        }
                        Status = GetInformativeValue(FailedStatus);
                        // Only a wrong value under HKEY_CURRENT_USER is marked fixable, matching
                        // FixIt, which writes to that hive only. An explicit change notification
                        // is raised for IsFixable.
                        IsFixable = true;
                        OnPropertyChanged("IsFixable");
                    }
                }
            }
            else
            {
                RawValue = RegValue.ToString();
                if (IsValid(RegValue))
                {
                    if (!String.IsNullOrEmpty(ExpectedDescription))
                    {
                        Description = ExpectedDescription;
                    }
                    else
                    {
                        Description = Messages.Messages.ControlledByGlobalStrategy;
                    }
                    Status = GetInformativeValue(TestStatus.Success);
                }
                else
                {
                    if (!String.IsNullOrEmpty(UnexpectedDescription))
                    {
                        Description = UnexpectedDescription;
                    }
                    else
                    {
                        Description = String.Format(Messages.Messages.ControlledByGlobalStrategy_0_Unexpected, Environment.NewLine);
                    }
                    Status = GetInformativeValue(FailedStatus);
                }
            }

            // The default description is appended after the source message only when the final
            // status is FailedStatus.
            if (Status == FailedStatus)
            {
                Description += DefaultDescription;
            }
        }

        private bool IsValid(object regValue)
        {
            var result = true;

            // The proxy check applies only to a REG_BINARY value named DefaultConnectionSettings.
            // For that name ExpectedValue and Compare are ignored, and any other type counts as
            // valid.
            if (Name == "DefaultConnectionSettings")
            {
                // We want to avoid the proxy 
                if (RegType == QUADARIO.SystemTest.Advisor.Tests.RegType.REG_BINARY)
                {
                    // Access the DefaultConnectionSettings and reading the 8th byte to detect if it's a proxy or not
                    byte[] byteRegValue = regValue as byte[];
                    if (byteRegValue[8] == 9 || byteRegValue[8] == 13)
                    {                            
                        return false;
                    }
                }
            }
            else if (ExpectedValue != "")
            {
                 switch (Compare)
                {
                    // "min" passes only when the stored value is strictly greater than the
                    // expected one: expected "5" fails for 5 and passes for 6. Both sides are
                    // parsed as integers, so non-numeric text throws.
                    case "min":
                        int minval = Convert.ToInt32(regValue.ToString());
                        int expMinVal = Convert.ToInt32(ExpectedValue);
                        if (expMinVal >= minval)
                        {
                            result = false;
                        }
                        break;
                    default:
                        switch (RegType)
                        {
                            // DWORD compares numerically, so expected "010" equals a stored 10.
                            // Every other type is compared as exact, case-sensitive ToString text.
                            case RegType.REG_DWORD:
                                int val = Convert.ToInt32(regValue.ToString());
                                int expVal = Convert.ToInt32(ExpectedValue);
                                if (expVal != val)
                                {
                                    result = false;
                                }
                                break;
                            default:
                                // If its a REG_SZ, we need to verify the string exactly match.
                                if (regValue.ToString() != ExpectedValue)
                                {
                                    result = false;
                                }
                                break;
                        }
                        break;
                }
            }
            return result;
        }

        public string StrategyPolicyPath
        {
            get
            {
                if (String.IsNullOrEmpty(Path))
                {
                    return Path;
                }

                // Trace: "Software\Vendor\App" becomes "software\Policies\vendor\app". Everything
                // is lower-cased except the inserted "Policies", and every "software\" occurrence
                // is rewritten. A path without "software\" comes back unchanged in its original
                // case.
                var tempPath = Path.ToLower();
                var index = tempPath.IndexOf("software\\");
                if (index != -1)
                {
                    return tempPath.Replace("software\\", "software\\Policies\\");
                    
                }
                return Path;
            }
        }

        public string Path { get; set; }
        public string ExpectedValue { get; set; }
        /// <summary>
        /// Holds the value last read by GetValue; null means none of the three locations had it.
        /// </summary>
        public object RegValue { get; set; }
        public string Compare { get; set; }
        public RegType RegType { get; set; }
        public String Name { get; set; }
        public bool IsInformative { get; set; }
        public String ExpectedDescription { get; set; }
        public String UnexpectedDescription { get; set; }

        // set the registry key to its expected value
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Assert, Role =@"BUILTIN\Administrators")]
        public override Boolean FixIt()
        {
            try
            {
                switch (RegType)
                {
                    case RegType.REG_DWORD:
                        // ExpectedValue is parsed as a decimal integer and written as a DWORD
                        // under HKEY_CURRENT_USER.
                        int i = Convert.ToInt32(ExpectedValue);
                        // The direct write and the .reg fallback below both write to Path
                        // itself.
                        RegistryKeyUtils.SetRegistryValue(RegistryHive.CurrentUser, Path, Name, RegistryView.Default, i, RegistryValueKind.DWord);
                        return true;
                    default:
                        // Every non-DWORD type, REG_BINARY included, is written as a string value.
                        RegistryKeyUtils.SetRegistryValue(RegistryHive.CurrentUser, Path, Name, RegistryView.Default, ExpectedValue, RegistryValueKind.String);
                        return true;
                }
            }
            catch (Exception e)
            {
                CLogger.Instance.LogMessage(e.Message, CLogger.LogLevel.Warning);

                // Try to create a temp reg file and apply it directly with regedit /s fixIt.reg
                StreamWriter sw = new StreamWriter("fixIt.reg");
                sw.WriteLine("Windows Registry Editor Version 5.00");
                sw.WriteLine();
                sw.Write("[HKEY_CURRENT_USER\\");
                sw.Write(Path.ToString());
                sw.WriteLine("]");
                // Trace for REG_DWORD with Path "Software\App", Name "Level" and ExpectedValue
                // "26": the file holds [HKEY_CURRENT_USER\Software\App] followed by
                // "Level"=dword:1A, with the number in hexadecimal.
                sw.Write("\"" + EscapeRegString(Name) + "\"=");
                switch (RegType)
                {
                    case RegType.REG_DWORD:
                        sw.Write("dword:");
                        int i = Convert.ToInt32(ExpectedValue);
                        sw.Write(i.ToString("X"));
                        break;
                    case RegType.REG_SZ:
                        sw.Write("\"" + EscapeRegString(ExpectedValue) + "\"");
                        break;
                    default:
                        // Other types are written raw, so ExpectedValue must already be in .reg
                        // value syntax.
                        sw.Write(ExpectedValue);
                        break;
                }
                sw.Close();

                try
                {
                    // regedit is looked for in the Windows folder. If it is absent, the error is
                    // logged and rethrown to the caller.
                    var file = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "regedit.exe");
                    if (!File.Exists(file))
                    {
                        throw new Exception("regedit.exe can not be found.");
                    }
                    // /s imports silently. Waiting for exit makes sure the import has finished
                    // before the file is deleted and Run re-reads the value to refresh the result.
                    System.Diagnostics.Process newP = System.Diagnostics.Process.Start(file, "/s \".\\fixIt.reg\"");
                    newP.WaitForExit();
                    File.Delete(".\\fixIt.reg");
                    Run();
                }
                catch (Exception ex)
                {
                    CLogger.Instance.LogMessage(ex.Message, CLogger.LogLevel.Error);
                    throw;
                }
            }
            // Reached after the fallback import completes without an exception. regedit's exit
            // code is not checked.
            return true;
        }

        // Escape backslashes and quotes for a quoted string in a .reg file
        private static string EscapeRegString(string value)
        {
            // Null is passed through. For example, C:\a"b becomes C:\\a\"b: backslashes are
            // doubled first, so the backslash added before the quote is not doubled again.
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
