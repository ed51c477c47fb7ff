using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using QUADARIO.SystemTest;
using QUADARIO.SystemTest.AutoFix;
using QUADARIO.SystemTest.OpsConsole.Interface;
using QUADARIO.SystemTest.Prerequisite.Tests.PrerequisiteSoftware;
using QUADARIO.SystemTest.Utils;
using EikonDM.Tests.SystemTestEngine;
using Xunit;

namespace EikonDM.Tests.Prerequisite
{
    /// <summary>
    /// The Office add-in entry reads the product from the files beside the exe, so it runs in a
    /// domain that has one; Mono keeps each domain's registry in memory: the values are written and
    /// read there.
    /// </summary>
    public class OfficeAddInRepairTests
    {
        private const string AddInKey = @"HKEY_CURRENT_USER\Software\Solneto\Eikon\AddIn";

        /// <summary>
        /// The OpsConsole collection makes every case with its parameterless constructor and writes
        /// the line each gives: with no product, the add-in case still gives its line.
        /// </summary>
        [Fact]
        public void OfficeAddInCase_OnAMachineWithNoProduct_GivesItsOpsConsoleLine()
        {
            Assert.Contains("\"OFFICEADDIN\"", ExeDomain.Create<Run>().NoProduct());
        }

        /// <summary>
        /// The auto-fix group's add-in entry checks each value of the product's active-setup .reg
        /// file, in the Registration folder of the setup folder the product's Eikon.xml names, and
        /// writes back the ones that differ, once Office's bitness matches the product's.
        /// </summary>
        [Fact]
        public void OfficeAddInRepair_RewritesTheValuesOfTheRegFileInTheProductSetupFolder()
        {
            string[] repair = ExeDomain.Create<Run>().Repair();

            Assert.Equal(AutoFixStatus.Fixed.ToString(), repair[0]);
            Assert.Equal("3", repair[1]);
            Assert.Equal(repair[3] + "\\AddIn\\addin.manifest", repair[2]);
        }

        public class Run : MarshalByRefObject
        {
            public string NoProduct()
            {
                var addIn = (ITestCase)Activator.CreateInstance(typeof(OfficeAddIn));
                addIn.Execute(false);
                return addIn.JsonResult;
            }

            public string[] Repair()
            {
                string root = Path.Combine(Path.GetTempPath(), "product-" + Guid.NewGuid().ToString("N"));
                string installRoot = Path.Combine(root, "Eikon");
                string bin = Path.Combine(installRoot, "X", "Bin");
                string setup = Path.Combine(root, "Eikon Data", "X", "Setup");
                Directory.CreateDirectory(bin);
                Directory.CreateDirectory(Path.Combine(setup, "Registration"));
                File.WriteAllText(Path.Combine(bin, "Eikon.xml"), "<Product><Name>Eikon</Name><InstallFolder>" + Path.Combine(installRoot, "X") +
                    "</InstallFolder><SetupCacheFolder>" + setup + "</SetupCacheFolder><ExcelTarget>" + (Environment.Is64BitOperatingSystem ? "x64" : "x86") + "</ExcelTarget></Product>");
                string location = AssemblyLoader.GetFullPath("TRD_Location.xml");
                File.WriteAllText(location, "<Root><Location>" + Path.Combine(bin, "Eikon.xml") + "</Location></Root>");
                File.WriteAllLines(Path.Combine(setup, "Registration", "Eikon_CommonOffice_ActiveSetup_full.reg"), new[]
                {
                    "Windows Registry Editor Version 5.00",
                    "",
                    @"[HKEY_CURRENT_USER\Software\Solneto\[ProductName]\AddIn]",
                    "\"LoadBehavior\"=dword:00000003",
                    "\"Manifest\"=\"[PARENTINSTALLDIR]AddIn\\\\addin.manifest\"",
                });
                string office = Path.Combine(root, "Office");
                Directory.CreateDirectory(office);
                File.WriteAllText(Path.Combine(office, "EXCEL.EXE"), string.Empty);
                // Flushed: Mono finds a key only in memory under its exact name, not the "...\\" Office's check uses.
                using (var installRootKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Office\16.0\Excel\InstallRoot"))
                {
                    installRootKey.SetValue("Path", office + Path.DirectorySeparatorChar);
                    installRootKey.Flush();
                }
                Registry.SetValue(AddInKey, "LoadBehavior", 2);
                Registry.SetValue(AddInKey, "Manifest", @"C:\Solneto\AddIn\addin.manifest");
                try
                {
                    var list = new DisplayableList();
                    new QUADARIO.SystemTest.Prerequisite.Tests.AutoFix(list, new AutoFixProvider());
                    var repair = list.OfType<AutoFixTestCase>().Single(item => item.TestId == "4000");
                    repair.Run();
                    return new[] { repair.RawValue, Registry.GetValue(AddInKey, "LoadBehavior", null).ToString(), (string)Registry.GetValue(AddInKey, "Manifest", null), installRoot };
                }
                finally
                {
                    File.Delete(location);
                    Directory.Delete(root, true);
                }
            }
        }
    }
}
