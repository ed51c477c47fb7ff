using System.IO;
using System.Xml;
using Microsoft.Win32;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using Xunit;

namespace EikonDM.Tests.Controllers
{
    public class AddonUninstallTests
    {
        [Fact]
        public void UninstallAddon_RemovesTheAddonFromTheProduct()
        {
            using (var tree = new ProductTree("X", "4.0.40000", "", "_execute=UNINSTALLADDON", "_silentMode=1", "_rerun=1", "_stringId=TRADING1.0"))
            {
                // The add-on as installed: its files in the product folder, its setup folder (with
                // its installation list, properties and control panel key) and its entry in Eikon.xml.
                string setup = Path.Combine(tree.Data("X"), "Setup");
                string declared = Path.Combine(setup, "TRADING1.0");
                Directory.CreateDirectory(Path.Combine(declared, "Registration"));
                foreach (var list in new[] { "Add-onTRADINGInstallation.xml", "trading_installation.xml" }) // both spellings the code looks for
                    File.WriteAllText(Path.Combine(declared, list), "<Item><Type>Addon</Type><Name>Trading</Name><ID>TRADING1.0</ID><Version>1.0</Version><Build>1</Build>" +
                    "<Files><File>Addons/Trading/trading.dll</File></Files></Item>");
                string addonFile = Path.Combine(tree.InstallRoot, "X", "Addons", "Trading", "trading.dll");
                Directory.CreateDirectory(Path.GetDirectoryName(addonFile));
                File.WriteAllText(addonFile, "dll");
                string eikonXml = Path.Combine(tree.InstallRoot, "X", "Bin", "Eikon.xml");
                var eikon = new XmlDocument();
                eikon.Load(eikonXml);
                var cache = eikon.CreateElement("SetupCacheFolder");
                cache.InnerText = setup;
                eikon.DocumentElement.AppendChild(cache);
                var addons = eikon.CreateElement("Add-ons");
                addons.InnerXml = "<Add-on>TRADING1.0</Add-on>";
                eikon.SelectSingleNode("/Product/Version").AppendChild(addons);
                eikon.Save(eikonXml);
                ObjectProvider.GetInstance<IProductManager>().UpdateProducts();
                QUADARIO.EikonDM.NewEikonDmCode.InitializeNewClassMapping();

                string component = "";
                foreach (var name in new[] { "FriendlyVersionName", "ProductVersion", "ProductCode", "UpgradeCode", "ExcelTarget", "StringID",
                    "ProductName", "HelpLink", "URLInfoAbout", "Publisher", "Comments", "Contact", "NoRemove", "UninstallString" })
                    component += "<" + name + ">" + (name == "ProductVersion" ? "1.0" : name == "NoRemove" ? "1" : "Trading") + "</" + name + ">";
                File.WriteAllText(Path.Combine(declared, "TRADINGPropertiesDefault.xml"), "<Properties><Component name=\"TRADING\">" + component + "</Component></Properties>");
                string key = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + Path.GetFileName(tree.Root);
                File.WriteAllText(Path.Combine(declared, "Registration", "TRADING_ControlPanelDeclaration_full.reg"),
                    "Windows Registry Editor Version 5.00\r\n\r\n[HKEY_CURRENT_USER\\" + key + "]\r\n\"DisplayName\"=\"Trading\"\r\n");
                Registry.CurrentUser.CreateSubKey(key).SetValue("DisplayName", "Trading");
                try
                {
                    int result = new UninstallAddonCommandEx().Execute(QUADARIO.EikonDM.EikonDM.Instance, new ConsoleUIObject());

                    eikon.Load(eikonXml);
                    Assert.Equal(0, result);
                    Assert.False(File.Exists(addonFile));
                    Assert.False(Directory.Exists(declared));
                    Assert.Null(Registry.CurrentUser.OpenSubKey(key));
                    Assert.Null(eikon.SelectSingleNode("/Product/Version/Add-ons/Add-on"));
                }
                finally
                {
                    Registry.CurrentUser.DeleteSubKeyTree(key, false);
                }
            }
        }
    }
}
