/*
 * Runs UNINSTALLDFO on a ProductTree holding a DFO add-on and checks that the add-on's file, its
 * setup folder, its control panel key, the machine Datastream key and its Eikon.xml entry are all
 * removed. Both .reg files name the same HKLM key that the test also creates directly. The finally
 * block clears the HKCU and HKLM keys whether or not the command did.
 */
using System;
using System.IO;
using System.Xml;
using EikonDM.Tests.Controllers;
using Microsoft.Win32;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Configuration;
using Xunit;

namespace EikonDM.Tests.CommandJobs
{
    /// <summary>UNINSTALLDFO as the program runs it: Parameters.Build, then CommandExecutor in silent mode.</summary>
    public class UninstallDfoTests
    {
        [Fact]
        public void UninstallDfo_RemovesTheDfoAddonFilesAndKeys()
        {
            var stdout = Console.Out;
            // _rerun=1 keeps the command running in this process; without it the job starts a copy
            // of the program, as RerunJobTests shows.
            using (var tree = new ProductTree("X", "4.0.40000", "", "_execute=UNINSTALLDFO", "_silentMode=1", "_rerun=1"))
            {
                string addonFile, key;
                string declared = tree.AddAddon("DFO", "DFO", "4.0", out addonFile, out key);
                // The key name includes the tree's random folder name, so separate runs never
                // share a machine key.
                string dsKey = @"Software\" + Path.GetFileName(tree.Root) + @"\Datastream";
                // Each .reg file holds a single key with one Path value, matching the key written
                // directly below.
                foreach (var reg in new[] { "DatastreamForOffice_Registration_PerMachine_full.reg", "Uninstall_DatastreamForOffice_Registration_full.reg" })
                    File.WriteAllText(Path.Combine(declared, "Registration", reg), "Windows Registry Editor Version 5.00\r\n\r\n[HKEY_LOCAL_MACHINE\\" + dsKey + "]\r\n\"Path\"=\"x\"\r\n");
                Registry.LocalMachine.CreateSubKey(dsKey).SetValue("Path", "x");
                try
                {
                    Console.SetOut(new StringWriter());
                    int result = CommandExecutor.Instance.ExecuteCommandString(Parameters.Instance.GetValue("_execute"), QUADARIO.EikonDM.EikonDM.Instance);

                    var eikon = new XmlDocument();
                    eikon.Load(Path.Combine(tree.InstallRoot, "X", "Bin", "Eikon.xml"));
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
                    // Deletes the whole per-tree Software key, the parent of Datastream, which the
                    // command is only checked for at the Datastream level.
                    Registry.LocalMachine.DeleteSubKeyTree(@"Software\" + Path.GetFileName(tree.Root), false);
                }
            }
        }
    }
}
