using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using QUADARIO.SystemTest.AutoFix;
using QUADARIO.SystemTest.Prerequisite.Tests.PrerequisiteSoftware;
using Xunit;

namespace EikonDM.Tests.Prerequisite
{
    public class OfficeAddInRepairTests
    {
        private const string AddInKey = @"HKEY_CURRENT_USER\Software\Solneto\Eikon\AddIn";

        /// <summary>
        /// The add-in entry checks each value of the product's active-setup .reg file against the
        /// registry and writes back the ones that differ, once Office's bitness matches the product's.
        /// </summary>
        [Fact]
        public void OfficeAddIn_RewritesTheRegFileValuesThatDiffer()
        {
            var folder = Path.Combine(Path.GetTempPath(), "p008-office");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "EXCEL.EXE"), string.Empty);
            // Flushed: Mono finds a key only in memory under its exact name, not the "...\\" Office's check uses.
            using (var installRoot = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Office\16.0\Excel\InstallRoot"))
            {
                installRoot.SetValue("Path", folder + Path.DirectorySeparatorChar);
                installRoot.Flush();
            }
            var regFile = Path.Combine(folder, "active.reg");
            File.WriteAllLines(regFile, new[]
            {
                "Windows Registry Editor Version 5.00",
                "",
                @"[HKEY_CURRENT_USER\Software\Solneto\[ProductName]\AddIn]",
                "\"LoadBehavior\"=dword:00000003",
                "\"Manifest\"=\"[PARENTINSTALLDIR]AddIn\\\\addin.manifest\"",
            });
            Registry.SetValue(AddInKey, "LoadBehavior", 2);
            Registry.SetValue(AddInKey, "Manifest", @"C:\Solneto\AddIn\addin.manifest");

            var result = new OfficeAddIn(new Resources(regFile)).DoRepair();

            Assert.Equal(AutoFixStatus.Fixed, result.Status);
            Assert.Equal(3, Registry.GetValue(AddInKey, "LoadBehavior", null));
            Assert.Equal(@"C:\Solneto\AddIn\addin.manifest", Registry.GetValue(AddInKey, "Manifest", null));
        }

        private class Resources : IResourceProvider, IEikonEnvironment
        {
            private readonly string _regFile;
            private readonly Dictionary<string, object> _environment = new Dictionary<string, object>
            {
                { "EXCELTARGET", System.Environment.Is64BitOperatingSystem ? "x64" : "x86" },
                { "ProductName", "Eikon" },
                { "PARENTINSTALLDIR", @"C:\Solneto\" },
            };

            public Resources(string regFile)
            {
                _regFile = regFile;
            }

            public T Get<T>(string name)
            {
                if (name.EndsWith(".reg"))
                {
                    var file = new RegFile();
                    file.Load(_regFile);
                    return (T)(object)file;
                }
                object resource = name == "Office" ? new InstalledOffice() : name == "Registry" ? (object)new RegistryResource() : this;
                return (T)resource;
            }

            public void Initialize()
            {
            }

            public object GetValue(string name)
            {
                return _environment[name];
            }
        }
    }
}
