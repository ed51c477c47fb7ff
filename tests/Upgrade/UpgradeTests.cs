/*
 * Drives a full upgrade from start to finish against a temporary product tree. It builds an
 * installed version and a newer packed version on disk, then runs the install path once while a
 * blocking process is alive. It then runs it again with the command line that the first run saved.
 * ExecuteInstall repeats the program's start before each run, so both runs get fresh parameters
 * and product state. The finally block removes the 7z link, the blocking process and the per-user
 * Run entry whether the asserts pass or fail.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using EikonDM.Tests.Controllers;
using Microsoft.Win32;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using Xunit;

namespace EikonDM.Tests.Upgrade
{
    public class UpgradeTests
    {
        /// <summary>
        /// The per-user autostart key under the current user's hive, which the cleanup at the end
        /// restores.
        /// </summary>
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// The start the program makes (registrations, command line, product state), then what
        /// InstallCommandEx.Execute as the UI manager runs it.
        /// </summary>
        private static int ExecuteInstall(params string[] args)
        {
            // These steps run in the program's start order. The second run in the test therefore
            // rebuilds parameters and product state from its own arguments instead of the first
            // run's.
            QUADARIO.EikonDM.NewEikonDmCode.Initialize();
            Parameters.Instance.Build(args);
            ObjectProvider.GetInstance<IProductManager>().UpdateProducts();
            return InstallTests.ExecuteInstall();
        }

        private static void Run(string file, string args, string folder)
        {
            // With shell execution off, the file runs directly in the given folder. WaitForExit
            // makes each archive, link or chmod finish before the next step needs it, and exit
            // codes are not checked.
            Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = folder, UseShellExecute = false }).WaitForExit();
        }

        /// <summary>A product's setup cache: its properties, registration files and update history.</summary>
        private static void WriteSetup(string setup, string rootXml, string version)
        {
            Directory.CreateDirectory(Path.Combine(setup, "Registration"));
            Directory.CreateDirectory(rootXml);
            // Every element gets the text Desk except two: ProductVersion gets the version, and
            // StringID gets EIKON plus the version. For 4.0.40000 this gives
            // <StringID>EIKON4.0.40000</StringID>.
            string component = "";
            foreach (var name in new[] { "FriendlyVersionName", "ProductVersion", "ProductCode", "StringID", "ProductName", "HelpLink", "URLInfoAbout", "Publisher", "Comments", "Contact", "UninstallString" })
                component += "<" + name + ">" + (name == "ProductVersion" ? version : name == "StringID" ? "EIKON" + version : "Desk") + "</" + name + ">";
            File.WriteAllText(Path.Combine(setup, "DeskPropertiesDefault.xml"), "<Properties><Component name=\"DESKTOP\">" + component + "</Component></Properties>");
            // Each registration file holds only the header line, so it contains no keys.
            foreach (var reg in new[] { "Eikon_Registration_PerUser_full.reg", "Eikon_CommonOffice_ActiveSetup_full.reg", "Eikon_ControlPanelDeclaration_full.reg" })
                File.WriteAllText(Path.Combine(setup, "Registration", reg), "Windows Registry Editor Version 5.00\r\n");
            // The history records the same version as the properties file, so the cache describes
            // a single installed version.
            File.WriteAllText(Path.Combine(rootXml, "UpdatesHistory.xml"), "<UpdateHistory><Update><Type>Product</Type><Name>Desk</Name><Version>" + version + "</Version></Update></UpdateHistory>");
        }

        [Fact]
        public void Upgrade_WithTheProductInUse_LeavesAPendingUpdate_ThatTheNextRunSwitches()
        {
            // True when the Run key did not exist before the test, which tells the cleanup whether
            // to delete the whole key or only one value.
            bool runKeyMade = Registry.CurrentUser.OpenSubKey(RunKey) == null;
            using (var tree = new ProductTree("X", "4.0.40000", ""))
            {
                // The installed version 4.0.40000 lives under data folder X, while the package
                // below carries 4.0.41000.
                Directory.CreateDirectory(Path.Combine(tree.Data("X"), "ConfigMachine"));
                WriteSetup(Path.Combine(tree.Data("X"), "Setup"), Path.Combine(tree.Data("X"), "Setup", "Root.XML"), "4.0.40000");

                // The package as the build ships it: a 7-Zip .eik named by a DirectWorkflow.xml.
                string package = Path.Combine(tree.Root, "package"), web = Path.Combine(tree.Root, "web");
                WriteSetup(Path.Combine(package, "Setup"), Path.Combine(package, "Root.XML"), "4.0.41000");
                Directory.CreateDirectory(Path.Combine(package, "ConfigMachine"));
                Directory.CreateDirectory(Path.Combine(package, "Root.EXE"));
                Directory.CreateDirectory(Path.Combine(package, "Files", "Bin"));
                Directory.CreateDirectory(web);
                File.WriteAllText(Path.Combine(package, "InstallWorkflow.xml"), "<install PackageType=\"Product\" PackageVersion=\"4.0.41000\" PackageBinaryType=\"Full\" ExcelTarget=\"x86\" PackageName=\"Desk\" />");
                File.Copy("/bin/true", Path.Combine(package, "Root.EXE", "Eikon.exe"));
                File.WriteAllText(Path.Combine(package, "Root.EXE", "Eikon.exe.xml"), "<Eikon />");
                File.WriteAllText(Path.Combine(package, "Files", "Bin", "Eikon.xml"), "<Product><Name>Desk</Name><Version><Desktop /></Version></Product>");
                // Runs in the package folder and adds its contents recursively into web/Desk.eik,
                // the file that DirectWorkflow.xml names.
                Run("7z", "a -r \"" + Path.Combine(web, "Desk.eik") + "\" .", package);
                File.WriteAllText(Path.Combine(web, "DirectWorkflow.xml"), "<install><run filename=\"Desk.eik\" /></install>");

                // The program extracts with the 7z.exe that stands beside it.
                string sevenZip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");
                // Links the system 7z under the name 7z.exe in the test's base directory.
                Run("ln", "-s /usr/bin/7z \"" + sevenZip + "\"", tree.Root);
                // An Office program still running: the switch has to wait.
                string excel = Path.Combine(tree.Root, "excel");
                // A copy of sleep started with 120 keeps a process named excel alive for two
                // minutes, which covers the first install.
                File.Copy("/bin/sleep", excel);
                Run("chmod", "+x \"" + excel + "\"", tree.Root);
                var office = Process.Start(excel, "120");
                try
                {
                    // The first run is a silent, forced install from the workflow, made while the
                    // process is still alive.
                    Assert.Equal(0, ExecuteInstall("_execute=INSTALL", "_installWorkflow=" + Path.Combine(web, "DirectWorkflow.xml"),
                        "_silentMode=1", "_forceInstall=1", "USERCONFIGFOLDER=" + Path.Combine(tree.Root, "config")));

                    var root = new XmlDocument();
                    root.Load(tree.Data("EikonRoot.xml"));
                    // The current version stays 4.0.40000, and the new version is recorded as
                    // prepared in folder Y with its files already in place.
                    Assert.Equal("4.0.40000", root.SelectSingleNode("/Product/CurrentVersion").InnerText);
                    Assert.Equal("Y", root.SelectSingleNode("/Product/PreparedVersion[.='4.0.41000']/@Folder").Value);
                    Assert.True(File.Exists(Path.Combine(tree.InstallRoot, "Y", "Bin", "Eikon.xml")));
                    var pending = new XmlDocument();
                    pending.Load(tree.Data("PendingUpdates.xml"));
                    Assert.Equal("4.0.41000", pending.SelectSingleNode("/Updates/install/@PackageVersion").Value);
                    Assert.Equal("excel", pending.SelectSingleNode("/Updates/Processes").InnerText);

                    // The next start, once Office has closed, with the command line the update left.
                    office.Kill();
                    office.WaitForExit();
                    // The saved command line is split into name=value tokens, and a quoted value
                    // keeps its spaces but loses its quotes. For example, a="c d" b=e gives a=c d
                    // and b=e.
                    string commandLine = pending.SelectSingleNode("/Updates/EikonDM/Arg").InnerText;
                    Assert.Equal(0, ExecuteInstall(Regex.Matches(commandLine, "(\\S+?=)(\"[^\"]*\"|\\S*)").Cast<Match>()
                        .Select(m => m.Groups[1].Value + m.Groups[2].Value.Trim('"')).ToArray()));

                    root.Load(tree.Data("EikonRoot.xml"));
                    // After the switch, the prepared version is current and the pending file is
                    // gone. The old folder X is also removed, and the executable sits at the
                    // install root.
                    Assert.Equal("4.0.41000", root.SelectSingleNode("/Product/CurrentVersion").InnerText);
                    Assert.Null(root.SelectSingleNode("/Product/PreparedVersion"));
                    Assert.False(File.Exists(tree.Data("PendingUpdates.xml")));
                    Assert.False(Directory.Exists(Path.Combine(tree.InstallRoot, "X")));
                    Assert.True(File.Exists(Path.Combine(tree.InstallRoot, "Eikon.exe")));
                }
                finally
                {
                    // The exit check comes first because the try block normally kills the process
                    // already, and Kill on an exited process throws.
                    if (!office.HasExited)
                        office.Kill();
                    // If the test created the Run key, the whole key is deleted. Otherwise only
                    // the EikonBoost value is removed, and other entries are left alone.
                    File.Delete(sevenZip);
                    // The per-user start entry the switch writes.
                    if (runKeyMade)
                        Registry.CurrentUser.DeleteSubKeyTree(RunKey, false);
                    else
                        using (var run = Registry.CurrentUser.OpenSubKey(RunKey, true))
                            run.DeleteValue("EikonBoost", false);
                }
            }
        }
    }
}
