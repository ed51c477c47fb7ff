/*
 * Runs the registration jobs on a per-user product tree and checks what they leave behind. For the
 * two Active Setup jobs, a .reg file with ProductName and INSTALLDIR placeholders is placed in the
 * setup cache, and the machine key it produces is read back. For REGISTER_PRODUCT, an HTTP server
 * records the single request, and an ops file is expected in a temporary folder. ProductTree
 * stores the job arguments in Parameters, so it must exist before Run reads _execute.
 */
using System;
using System.IO;
using System.Linq;
using EikonDM.Tests.Controllers;
using Microsoft.Win32;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using UpdateServer;
using Xunit;

namespace EikonDM.Tests.Register
{
    /// <summary>
    /// REGISTER_PRODUCT, REGISTEREIKONOFFICE and REGISTERINSERTLINK as the program runs them:
    /// Parameters.Build, then CommandExecutor in silent mode, on a per-user 4.x product tree.
    /// </summary>
    public class RegisterJobsTests
    {
        /// <summary>
        /// Runs the job that the latest ProductTree stored, with console output discarded and
        /// restored even if the job throws.
        /// </summary>
        private static int Run()
        {
            var stdout = Console.Out;
            Console.SetOut(new StringWriter());
            try
            {
                return CommandExecutor.Instance.ExecuteCommandString(Parameters.Instance.GetValue("_execute"), QUADARIO.EikonDM.EikonDM.Instance);
            }
            finally
            {
                Console.SetOut(stdout);
            }
        }

        /// <summary>
        /// Gives the product a setup cache (with the desktop's and Insertlink's install properties) and an
        /// Insertlink add-on, writes the .reg file into the Registration folder of addonFolder, runs the job
        /// and returns its result, the default value of the machine key the file writes and whether its StubPath
        /// is the install folder.
        /// </summary>
        private static object[] RunActiveSetup(string execute, string addonFolder, string regFile)
        {
            using (var tree = new ProductTree("X", "4.0.40000", "", "_execute=" + execute, "_silentMode=1"))
            {
                // The setup cache lives under version folder X of the tree's data folder.
                string setup = Path.Combine(tree.Data("X"), "Setup");
                // Both Registration folders exist; an addonFolder of "" makes the file land in the
                // top-level one.
                Directory.CreateDirectory(Path.Combine(setup, "INSL1.0", "Registration"));
                Directory.CreateDirectory(Path.Combine(setup, "Registration"));
                File.WriteAllText(Path.Combine(setup, "INSL1.0", "insertlink_installation.xml"), "<Item><Type>Addon</Type><Name>Insertlink</Name><ID>INSL1.0</ID></Item>");
                // DESKTOP has ProductName Desk and INSL has Insertlink; these are the values
                // expected to replace the ProductName placeholder.
                File.WriteAllText(Path.Combine(setup, "DesktopPropertiesDefault.xml"),
                    "<Properties><Component name=\"DESKTOP\"><ProductName>Desk</ProductName></Component><Component name=\"INSL\"><ProductName>Insertlink</ProductName></Component></Properties>");
                string eikonXml = Path.Combine(tree.InstallRoot, "X", "Bin", "Eikon.xml");
                // Declares the INSL1.0 add-on and the SetupCacheFolder in Eikon.xml, so both are
                // visible once products are re-read.
                File.WriteAllText(eikonXml, File.ReadAllText(eikonXml).Replace("</Desktop>", "</Desktop><Add-ons><Add-on>INSL1.0</Add-on></Add-ons>")
                    .Replace("</Product>", "<SetupCacheFolder>" + setup + "</SetupCacheFolder></Product>"));
                // Re-reads the products so the edited Eikon.xml takes effect before the job runs.
                ObjectProvider.GetInstance<IProductManager>().UpdateProducts();

                // The key is named after the tree's root folder, so each tree writes its own key.
                string key = @"Software\Microsoft\Active Setup\Installed Components\" + Path.GetFileName(tree.Root);
                // The .reg file is a header, a blank line, the key, a default value and a
                // StubPath, with CRLF line endings.
                File.WriteAllText(Path.Combine(setup, addonFolder, "Registration", regFile), "Windows Registry Editor Version 5.00\r\n\r\n[HKEY_LOCAL_MACHINE\\" + key +
                    "]\r\n@=\"[ProductName]\"\r\n\"StubPath\"=\"[INSTALLDIR]\"\r\n");
                try
                {
                    int result = Run();
                    // The default value should be the substituted product name, and StubPath
                    // should equal the install folder X.
                    using (var written = Registry.LocalMachine.OpenSubKey(key))
                        return new object[] { result, written.GetValue(""), Path.Combine(tree.InstallRoot, "X").Equals(written.GetValue("StubPath")) };
                }
                finally
                {
                    // false means no error if the job never created the key.
                    Registry.LocalMachine.DeleteSubKeyTree(key, false);
                }
            }
        }

        [Fact]
        public void RegisterEikonOffice_ImportsTheCommonOfficeActiveSetupFileOfTheSetupCache()
        {
            // Result 0, default value Desk from the DESKTOP component, and StubPath equal to the
            // install folder.
            Assert.Equal(new object[] { 0, "Desk", true }, RunActiveSetup("REGISTEREIKONOFFICE", "", "Eikon_CommonOffice_ActiveSetup_full.reg"));
        }

        [Fact]
        public void RegisterInsertlink_ImportsTheActiveSetupFileOfTheInsertlinkAddon()
        {
            // Same checks as above, except the product name comes from the INSL component.
            Assert.Equal(new object[] { 0, "Insertlink", true }, RunActiveSetup("REGISTERINSERTLINK", "INSL1.0", "Insertlink_Registration_ActiveSetup_full.reg"));
        }

        [Fact]
        public void RegisterProduct_PostsTheFreshInstallToTheUpdateServerAndWritesTheOpsResult()
        {
            string root = Path.Combine(Path.GetTempPath(), "register-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            try
            {
                // The server serves files from root, and opsfilelocation below sends the ops
                // result into the same folder.
                using (var server = new UpdateServerStandIn(root))
                using (new ProductTree("X", "4.0.40000", "", "_execute=REGISTER_PRODUCT", "_silentMode=1", "_setCitrixMode=1",
                    "_registerInformation={\"message\":{\"command\":\"ProductStart\",\"parameter\":{\"cookiename\":\"sess\",\"cookievalue\":\"abc\",\"uuid\":\"uuid-11\",\"deploymentmode\":\"Normal\",\"updaterserverurl\":\"" +
                    server.Url + "\",\"opsfilelocation\":\"" + root + "\"}}}"))
                {
                    Assert.Equal(0, Run());

                    // Single fails unless the job made exactly one request.
                    var request = server.Requests.Single();
                    Assert.Equal("/Register", request.Path);
                    // The Cookie header joins cookiename and cookievalue as name=value.
                    Assert.Equal("sess=abc", request.Cookie);
                    Assert.Contains("\"UUID\":\"uuid-11\"", request.Body);
                    // _setCitrixMode=1 is what turns the installation mode into
                    // PreinstallCitrixMode.
                    Assert.Contains("\"InstallationMode\":\"PreinstallCitrixMode\"", request.Body);
                    Assert.Contains("\"UseMSI\":false", request.Body);
                    // Exactly one techsupport_*.ops file must be in root, and it must contain
                    // PRODREG.
                    Assert.Contains("PRODREG", File.ReadAllText(Directory.GetFiles(root, "techsupport_*.ops").Single()));
                }
            }
            finally
            {
                // Removes the server folder and ops file even when an assertion fails.
                Directory.Delete(root, true);
            }
        }
    }
}
