using System;
using System.IO;
using System.Xml;
using EikonDM.Tests.Controllers;
using Microsoft.Win32;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using Xunit;

namespace EikonDM.Tests.CommandJobs2
{
    /// <summary>UNINSTALLDFO as the program runs it: Parameters.Build, then CommandExecutor in silent mode.</summary>
    public class UninstallDfoTests
    {
        [Fact]
        public void UninstallDfo_RemovesTheDfoAddonFilesAndKeys()
        {
            var stdout = Console.Out;
            using (var tree = new ProductTree("X", "4.0.40000", "", "_execute=UNINSTALLDFO", "_silentMode=1", "_rerun=1"))
            {
                string setup = Path.Combine(tree.Data("X"), "Setup");
                string declared = Path.Combine(setup, "DFO4.0");
                Directory.CreateDirectory(Path.Combine(declared, "Registration"));
                foreach (var list in new[] { "Add-onDFOInstallation.xml", "dfo_installation.xml" })
                    File.WriteAllText(Path.Combine(declared, list), "<Item><Type>Addon</Type><Name>DFO</Name><ID>DFO4.0</ID><Version>4.0</Version><Build>1</Build>" +
                    "<Files><File>Addons/DFO/dfo.dll</File></Files></Item>");
                string addonFile = Path.Combine(tree.InstallRoot, "X", "Addons", "DFO", "dfo.dll");
                Directory.CreateDirectory(Path.GetDirectoryName(addonFile));
                File.WriteAllText(addonFile, "dll");
                string eikonXml = Path.Combine(tree.InstallRoot, "X", "Bin", "Eikon.xml");
                var eikon = new XmlDocument();
                eikon.Load(eikonXml);
                var cache = eikon.CreateElement("SetupCacheFolder");
                cache.InnerText = setup;
                eikon.DocumentElement.AppendChild(cache);
                var addons = eikon.CreateElement("Add-ons");
                addons.InnerXml = "<Add-on>DFO4.0</Add-on>";
                eikon.SelectSingleNode("/Product/Version").AppendChild(addons);
                eikon.Save(eikonXml);
                ObjectProvider.GetInstance<IProductManager>().UpdateProducts();
                QUADARIO.EikonDM.NewEikonDmCode.InitializeNewClassMapping();

                string component = "";
                foreach (var name in new[] { "FriendlyVersionName", "ProductVersion", "ProductCode", "UpgradeCode", "ExcelTarget", "StringID",
                    "ProductName", "HelpLink", "URLInfoAbout", "Publisher", "Comments", "Contact", "NoRemove", "UninstallString" })
                    component += "<" + name + ">" + (name == "ProductVersion" ? "4.0" : name == "NoRemove" ? "1" : "DFO") + "</" + name + ">";
                File.WriteAllText(Path.Combine(declared, "DFOPropertiesDefault.xml"), "<Properties><Component name=\"DFO\">" + component + "</Component></Properties>");
                string key = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + Path.GetFileName(tree.Root) + "dfo";
                File.WriteAllText(Path.Combine(declared, "Registration", "DFO_ControlPanelDeclaration_full.reg"),
                    "Windows Registry Editor Version 5.00\r\n\r\n[HKEY_CURRENT_USER\\" + key + "]\r\n\"DisplayName\"=\"DFO\"\r\n");
                string dsKey = @"Software\" + Path.GetFileName(tree.Root) + @"\Datastream";
                foreach (var reg in new[] { "DatastreamForOffice_Registration_PerMachine_full.reg", "Uninstall_DatastreamForOffice_Registration_full.reg" })
                    File.WriteAllText(Path.Combine(declared, "Registration", reg), "Windows Registry Editor Version 5.00\r\n\r\n[HKEY_LOCAL_MACHINE\\" + dsKey + "]\r\n\"Path\"=\"x\"\r\n");
                Registry.CurrentUser.CreateSubKey(key).SetValue("DisplayName", "DFO");
                Registry.LocalMachine.CreateSubKey(dsKey).SetValue("Path", "x");
                try
                {
                    Console.SetOut(new StringWriter());
                    int result = CommandExecutor.Instance.ExecuteCommandString(Parameters.Instance.GetValue("_execute"), QUADARIO.EikonDM.EikonDM.Instance);

                    eikon.Load(eikonXml);
                    Assert.Equal(0, result);
                    Assert.False(File.Exists(addonFile));
                    Assert.False(Directory.Exists(declared));
                    Assert.Null(Registry.CurrentUser.OpenSubKey(key));
                    Assert.Null(Registry.LocalMachine.OpenSubKey(dsKey));
                    Assert.Null(eikon.SelectSingleNode("/Product/Version/Add-ons/Add-on"));
                }
                finally
                {
                    Console.SetOut(stdout);
                    Registry.CurrentUser.DeleteSubKeyTree(key, false);
                    Registry.LocalMachine.DeleteSubKeyTree(@"Software\" + Path.GetFileName(tree.Root), false);
                }
            }
        }
    }
}
