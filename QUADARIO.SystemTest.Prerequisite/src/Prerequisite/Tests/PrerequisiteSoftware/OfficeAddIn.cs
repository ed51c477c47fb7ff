/*
 * Auto-fix that brings the registry in line with the keys and values of a bundled active-setup
 * .reg file. DoRepair first requires the EXCELTARGET environment value to equal the bitness
 * reported by IOffice. It then walks every value of every key in the file, substitutes environment
 * parameters into key names and data, reads the live value and writes any value that is missing or
 * different. The result is Healthy when nothing differed, FailedFix when any write failed, and
 * Fixed otherwise.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

using QUADARIO.SystemTest.AutoFix;
using QUADARIO.SystemTest.OpsConsole.Core;

using Microsoft.Win32;

namespace QUADARIO.SystemTest.Prerequisite.Tests.PrerequisiteSoftware
{
    public class OfficeAddIn : BaseTestCase<string>, IAutoFixable
    {
        private const string LOGTAG = "OFFICEADDIN";
        private const string EIKON_ENVIRONMENT_RESOURCE = "EikonEnvironment";
        private const string OFFICE_RESOURCE = "Office";
        private const string REGISTRY_RESOURCE = "Registry";
        private const string ACTIVE_SETUP_FILE = "Eikon_CommonOffice_ActiveSetup_full.reg";

        private IAutoFixProvider _autoFixProvider;
        private readonly IEikonEnvironment _eikonEnvironment;
        private readonly IResourceProvider _resourceProvider;

        /// <summary>
        /// Creates and initializes its own environment; the injecting constructor instead takes the
        /// environment from the provider and does not call Initialize on it.
        /// </summary>
        public OfficeAddIn() : base(LOGTAG)
        {
            _eikonEnvironment = new EikonEnvironment();
            _eikonEnvironment.Initialize();
            _resourceProvider = new ResourceProvider(_eikonEnvironment);
        }

        protected override string RunTestCase()
        {
            return string.Empty;
        }

        /// <summary>
        /// The environment is fetched from the provider under EIKON_ENVIRONMENT_RESOURCE, so the
        /// provider must already hold an initialized IEikonEnvironment under that name.
        /// </summary>
        public OfficeAddIn(IResourceProvider resourceProvider) : base(LOGTAG)
        {
            _eikonEnvironment = resourceProvider.Get<IEikonEnvironment>(EIKON_ENVIRONMENT_RESOURCE);
            _resourceProvider = resourceProvider;
        }

        /// <summary>
        /// Turns .reg data text into the value that is compared and written. "dword:hex" becomes an
        /// int, and any other text becomes a string with doubled backslashes collapsed and
        /// placeholders replaced. Example: "dword:0000000a" gives 10. Any exception, including one
        /// from a null input or a non-hex dword, returns the input unchanged.
        /// </summary>
        private static object TranslateTargetRegistryValue(string inputValue, IEikonEnvironment eikonEnvironment)
        {
            object val;
            try
            {
                var result = inputValue.Replace("\\\\", "\\");
                if (result.Contains(":"))
                {
                    // A drive path such as C:\Tools also splits into two parts, but its first part
                    // is not "dword", so it falls through to the string branch.
                    object[] array = result.Split(':');
                    if (array.Length == 2)
                    {
                        string valueType = array[0] as string;
                        if (valueType == "dword")
                        {
                            // Parsed as a signed int, so dword:ffffffff gives -1.
                            val = int.Parse(array[1] as string, NumberStyles.HexNumber);
                            return val;
                        }
                    }
                }
                result = ReplaceParameterWithValue(result, eikonEnvironment);
                val = result;
            }
            catch (Exception)
            {
                val = inputValue;
            }
            return val;
        }

        /// <summary>
        /// Replaces each of the three bracketed placeholders with the environment value named by
        /// the text inside the brackets; for example, [ProductCode] is looked up as ProductCode. A
        /// value that is not a string becomes null, and Replace with null removes the placeholder
        /// from the text.
        /// </summary>
        private static string ReplaceParameterWithValue(string input, IEikonEnvironment eikonEnvironment)
        {
            var output = input;
            var parameters = new[] { "[PARENTINSTALLDIR]", "[ProductCode]", "[ProductName]" };
            foreach(var param in parameters)
            {
                if (output.Contains(param))
                {
                    var key = Regex.Match(param, @"\[(.*?)\]").Groups[1].Value;
                    var value = eikonEnvironment.GetValue(key) as string;
                    output = output.Replace(param, value);
                }
            }
            return output;
        }

        private string GetExceltarget()
        {
            return _eikonEnvironment.GetValue("EXCELTARGET").ToString();
        }

        private bool IsExcelTargetX64()
        {
            return this._eikonEnvironment.GetValue("EXCELTARGET").ToString() == "x64";
        }

        /// <summary>
        /// Virtual, so a subclass can choose the OS bitness that selects the registry view DoRepair
        /// reads and writes.
        /// </summary>
        protected virtual bool Is64BitOperatingSystem()
        {
            return System.Environment.Is64BitOperatingSystem;
        }

        public IAutoFixResult DoRepair(bool fixOnly = false)
        {
            var office = _resourceProvider.Get<IOffice>(OFFICE_RESOURCE);
            var exceltarget = GetExceltarget();
            var officebit = office.GetBitness();
            // A mismatch between the EXCELTARGET value and the office bitness ends the repair as
            // NotApplicable before any registry access.
            if (exceltarget != officebit)
            {
                return new AutoFixResult
                {
                    Status = AutoFixStatus.NotApplicable
                };
            }
            var regFile = _resourceProvider.Get<IRegFile>(ACTIVE_SETUP_FILE);
            var registryKeys = regFile.GetAllKeys();
            var regKeys = registryKeys.ToList();
            // A .reg file with no keys yields NotCryAndNonFixable rather than Healthy.
            if (registryKeys == null || !regKeys.Any())
            {
                return new AutoFixResult
                {
                    Status = AutoFixStatus.NotCryAndNonFixable
                };
            }
            var registry = _resourceProvider.Get<IRegisty>(REGISTRY_RESOURCE);
            var isExcelTargetX64 = IsExcelTargetX64();
            var contradict = false;
            var failedFix = false;
            // On a 64-bit OS the 64-bit view is primary; on a 32-bit OS only the 32-bit view
            // exists.
            var fixRegView = Is64BitOperatingSystem() ? RegistryView.Registry64 : RegistryView.Registry32;
            var autoFixedComponents = new System.Collections.Generic.List<string>();
            foreach (var registryKey in regKeys)
            {
                var regValues = registryKey.Values;
                if (regValues == null || regValues.Count <= 0)
                {
                    continue;
                }
                foreach (var regValue in regValues)
                {
                    var inputValue = TranslateTargetRegistryValue(regValue.Value as string, _eikonEnvironment);
                    // "@" is the .reg notation for a key's default value, which the registry API
                    // addresses by an empty name.
                    var name = regValue.Name == "@" ? string.Empty : regValue.Name;
                    var isIn32BitView = false;
                    var keyName = ReplaceParameterWithValue(registryKey.Name, _eikonEnvironment);
                    var curRegView = fixRegView;
                    var regkeyValue = registry.GetValue(keyName, name, null, curRegView);
                    // For a non-x64 EXCELTARGET, a value missing from the primary view is also
                    // looked for in the 32-bit view; if it is found there, any correction is
                    // written back to that view.
                    if (regkeyValue == null && !isExcelTargetX64)
                    {
                        regkeyValue = registry.GetValue(keyName, name, null, RegistryView.Registry32);
                        if (regkeyValue != null)
                        {
                            isIn32BitView = true;
                        }
                    }
                    // A missing value and a value unequal to the translated data both count as
                    // contradictions and are written.
                    if (regkeyValue == null || !regkeyValue.Equals(inputValue))
                    {
                        contradict = true;
                        var isSucceed = registry.SetValue(keyName, name, inputValue, isIn32BitView ? RegistryView.Registry32 : curRegView);
                        // The key name is added once per written value, so the same key can appear
                        // several times.
                        autoFixedComponents.Add(keyName);
                        if (!isSucceed)
                        {
                            failedFix = true;
                        }
                    }
                }
            }
            
            // Order of checks: with no contradiction the result is Healthy; otherwise a single
            // failed write is enough for FailedFix.
            var fixResult = new AutoFixResult();
            if (!contradict) {
                fixResult.Status = AutoFixStatus.Healthy;
                return fixResult;
            }
            if (failedFix) {
                fixResult.Status = AutoFixStatus.FailedFix;
                return fixResult;
            }
            fixResult.Status = AutoFixStatus.Fixed;
            return fixResult;
        }
        
        /// <summary>
        /// Each get returns a new info object, and assignments to the property have no effect.
        /// </summary>
        public IAutoFixableInfo Info
        {
            get
            {
                return new AutoFixableInfo
                {
                    TestId = "4000",
                    Title = "Office Add-ins:",
                    DefaultDesctiption = "Office Add-ins auto fix status"
                };
            }

            set
            {
            }
        }

        public void SetAutoFixProvider(IAutoFixProvider autoFixProvider)
        {
            _autoFixProvider = autoFixProvider;
        }
    }
}
