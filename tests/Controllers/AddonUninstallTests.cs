/*
 * Runs UNINSTALLADDON in-process with _rerun=1 on a ProductTree holding a Trading add-on whose
 * _stringId, TRADING1.0, is the prefix and version that AddAddon joins into its ID. The first test
 * checks that the file, the setup folder, the HKCU control panel key and the Eikon.xml entry are
 * all removed. The second test moves the add-on's only file into the install folder itself and
 * checks that the uninstall finishes and leaves the product's own files in place.
 */
using System.IO;
using System.Xml;
using Microsoft.Win32;
using QUADARIO.EikonDM.Command;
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
                string addonFile, key;
                string declared = tree.AddAddon("TRADING", "Trading", "1.0", out addonFile, out key);
                try
                {
                    // The command name is passed directly rather than read from _execute; both are
                    // UNINSTALLADDON here.
                    int result = CommandExecutor.Instance.ExecuteCommandString("UNINSTALLADDON", QUADARIO.EikonDM.EikonDM.Instance);

                    var eikon = new XmlDocument();
                    eikon.Load(Path.Combine(tree.InstallRoot, "X", "Bin", "Eikon.xml"));
                    Assert.Equal(0, result);
                    Assert.False(File.Exists(addonFile));
                    Assert.False(Directory.Exists(declared));
                    Assert.Null(Registry.CurrentUser.OpenSubKey(key));
                    Assert.Null(eikon.SelectSingleNode("/Product/Version/Add-ons/Add-on"));
                }
                finally
                {
                    // Passing false keeps the cleanup from throwing when the command has already
                    // deleted the key.
                    Registry.CurrentUser.DeleteSubKeyTree(key, false);
                }
            }
        }

        [Fact]
        public void UninstallAddon_WithAFileInTheInstallFolderItself_EndsKeepingTheInstallFolder()
        {
            using (var tree = new ProductTree("X", "4.0.40000", "", "_execute=UNINSTALLADDON", "_silentMode=1", "_rerun=1", "_stringId=TRADING1.0"))
            {
                string addonFile, key;
                string declared = tree.AddAddon("TRADING", "Trading", "1.0", out addonFile, out key);
                // The add-on's one file sits directly in the install folder.
                string installFolder = Path.Combine(tree.InstallRoot, "X");
                // addonFile is redirected so the assertion targets the new location; the original
                // Addons\Trading file stays on disk and is not checked.
                addonFile = Path.Combine(installFolder, "trading.dll");
                File.WriteAllText(addonFile, "dll");
                // The pattern matches both spellings AddAddon writes,
                // Add-onTRADINGInstallation.xml and trading_installation.xml, so both lists name
                // the file at the top of the install folder.
                foreach (string list in Directory.GetFiles(declared, "*nstallation.xml"))
                    File.WriteAllText(list, File.ReadAllText(list).Replace("Addons/Trading/trading.dll", "trading.dll"));
                try
                {
                    // The command runs on a task with a 60-second limit, so a command that never
                    // returns fails the test instead of hanging it.
                    var uninstall = System.Threading.Tasks.Task.Run(() => CommandExecutor.Instance.ExecuteCommandString("UNINSTALLADDON", QUADARIO.EikonDM.EikonDM.Instance));
                    Assert.True(uninstall.Wait(System.TimeSpan.FromSeconds(60)));
                    Assert.Equal(0, uninstall.Result);
                    Assert.False(File.Exists(addonFile));
                    // Bin\Eikon.xml surviving shows that the install folder was kept even though a
                    // listed file sat directly in it.
                    Assert.True(File.Exists(Path.Combine(installFolder, "Bin", "Eikon.xml")));
                }
                finally
                {
                    Registry.CurrentUser.DeleteSubKeyTree(key, false);
                }
            }
        }
    }
}
