/*
 * Runs WRITE_MACHINE_CONFIG on a hand-made per-user product and checks that the setting carried in
 * _base64Data lands in the Kobra configuration file. The test points XDG_DATA_HOME and
 * KobraConfigurationStore.Path into a temp folder and writes a minimal EikonRoot.xml and
 * Eikon.xml. It then reinitializes and rebuilds EikonDM before building the command line. The
 * finally block restores both paths, then reinitializes and rebuilds again so later tests see the
 * original environment.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using KobraProviderManager;
using QUADARIO.EikonDM;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Configuration;
using Xunit;

namespace EikonDM.Tests.CommandJobs
{
    /// <summary>WRITE_MACHINE_CONFIG as the program runs it: Parameters.Build, then CommandExecutor in silent mode.</summary>
    public class WriteMachineConfigTests
    {
        [Fact]
        public void WriteMachineConfig_ForAPerUserProduct_WritesTheSettingsToTheMachineConfiguration()
        {
            string root = Path.Combine(Path.GetTempPath(), "machineconfig-" + Path.GetRandomFileName());
            string xdgDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            string storePath = KobraConfigurationStore.Path;
            var stdout = Console.Out;
            try
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
                // LocalApplicationData follows XDG_DATA_HOME here, as ProductTree relies on too,
                // so this path resolves inside the temp root set above.
                string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria", "Eikon Data");
                Directory.CreateDirectory(data);
                // InstallType USER is what makes the product per-user, which is asserted after the
                // command runs.
                File.WriteAllText(Path.Combine(data, "EikonRoot.xml"), "<Product><CurrentVersion>4.0.1</CurrentVersion><EikonXMLLocation>" + Path.Combine(data, "Eikon.xml")
                    + "</EikonXMLLocation><EikonExeLocation>" + Path.Combine(root, "Eikon", "Eikon.exe") + "</EikonExeLocation><InstallType>USER</InstallType></Product>");
                File.WriteAllText(Path.Combine(data, "Eikon.xml"), "<Product><InstallFolder>" + Path.Combine(root, "Eikon", "X") + "</InstallFolder></Product>");
                KobraConfigurationStore.Path = Path.Combine(root, "Kobra", "Configuration.xml");
                // Initialize and Rebuild come after both path changes so EikonDM reads the new
                // root file; Parameters.Build comes after them, in the same order as
                // ProductTree.Start.
                NewEikonDmCode.Initialize();
                QUADARIO.EikonDM.EikonDM.Instance.Rebuild();
                Console.SetOut(new StringWriter());

                string settings = "<Settings><Setting><Setting name=\"RDMC.PLATFORMCONFIG\">PROD</Setting></Setting></Settings>";
                // The settings XML is encoded as UTF-8 bytes and then base64, so it travels as a
                // single command-line value.
                Parameters.Instance.Build(new[] { "_execute=WRITE_MACHINE_CONFIG", "_silentMode=1", "_base64Data=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(settings)) });
                Assert.Equal(0, CommandExecutor.Instance.ExecuteCommandString(Parameters.Instance.GetValue("_execute"), QUADARIO.EikonDM.EikonDM.Instance));
                Assert.True(QUADARIO.EikonDM.EikonDM.Instance.PerUser);

                var doc = new XmlDocument();
                doc.Load(KobraConfigurationStore.Path);
                // The setting named RDMC.PLATFORMCONFIG is read back as an RDMC element holding a
                // PLATFORMCONFIG element.
                Assert.Equal("PROD", doc.SelectSingleNode("//RDMC/PLATFORMCONFIG").InnerText);
            }
            finally
            {
                Console.SetOut(stdout);
                KobraConfigurationStore.Path = storePath;
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", xdgDataHome);
                // Reinitializing after restoring the path makes later tests run against the
                // original configuration store and data folder.
                NewEikonDmCode.Initialize();
                QUADARIO.EikonDM.EikonDM.Instance.Rebuild();
                Directory.Delete(root, true);
            }
        }
    }
}
