using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.UI;
using Xunit;

namespace EikonDM.Tests.Controllers
{
    public class InstallTests
    {
        /// <summary>
        /// INSTALL as CommandExecutor runs it once CommandFactory has made InstallCommandEx: the UI
        /// manager (console for _silentMode=1) executes the command. The command is made without its
        /// constructor, which initializes the system test, whose wrapper is WPF-typed and cannot load
        /// under Mono.
        /// </summary>
        internal static int ExecuteInstall()
        {
            // CommandFactory picks InstallCommandEx once ShouldBeActivatedForInstallation has switched
            // to these mappings; it does so on its first evaluation in a process only, and the tests
            // share one process.
            QUADARIO.EikonDM.NewEikonDmCode.InitializeNewClassMapping();
            var command = (InstallCommandEx)FormatterServices.GetUninitializedObject(typeof(InstallCommandEx));
            var eikonDM = QUADARIO.EikonDM.EikonDM.Instance;
            command.Initialize(eikonDM);
            return eikonDM.uiManager.Execute(command, eikonDM);
        }

        /// <summary>
        /// What InstallCommandEx.Execute does before it asks PackageInstallerManager for the
        /// installer, for a test that must make the installer itself (the manager picks by admin
        /// rights, which Mono grants root).
        /// </summary>
        internal static void PrepareInstall()
        {
            QUADARIO.EikonDM.NewEikonDmCode.InitializeNewClassMapping();
            var ui = new ConsoleUIObject();
            ObjectProvider.RegisterFactoryFunc<IUIObject>(args => ui, typeof(IUIObject), true);
            var configuration = ObjectProvider.GetInstance<IConfigurationManager>();
            configuration.LoadCurrentConfiguration();
            configuration.LoadInputConfiguration();
        }

        [Fact]
        public void Install_WithAWorkflowThatIsNotThere_EndsInItsErrorCode()
        {
            // _forceInstall=1 skips the prerequisites check (system test, WPF-typed).
            using (var tree = new ProductTree("X", "4.0.1", "", "_execute=INSTALL", "_silentMode=1", "_forceInstall=1"))
            {
                Parameters.Instance.SetValue("_installWorkflow", Path.Combine(tree.Root, "missing", "DirectWorkflow.xml"), "n/a");
                // Without USERCONFIGFOLDER the upgrade stops at -125: an empty folder becomes "\"
                // (EndWithBackSlash), which ValidateAppTempFolder rejects.
                Parameters.Instance.SetValue("USERCONFIGFOLDER", Path.Combine(tree.Root, "config"), Variable.FROMCOMMANDLINE);

                Assert.Equal(-330, ExecuteInstall());

                var root = new System.Xml.XmlDocument();
                root.Load(tree.Data("EikonRoot.xml"));
                Assert.Equal("4.0.1", root.SelectSingleNode("/Product/CurrentVersion").InnerText);
                Assert.Single(Directory.GetDirectories(tree.InstallRoot));
            }
        }

        [Fact]
        public void Install_FromTheWebWithoutTheUpdateServerSetting_EndsInItsErrorCode()
        {
            using (var tree = new ProductTree("X", "4.0.1", "", "_execute=INSTALL", "_silentMode=1", "_forceInstall=1", "_product=EIKON64"))
            {
                // No DirectWorkflow.xml there: the package is asked of the UpdateServerURL setting, which the test host has not.
                Parameters.Instance.SetValue("_webStartPath", tree.Root, "n/a");
                Parameters.Instance.SetValue("USERCONFIGFOLDER", Path.Combine(tree.Root, "config"), Variable.FROMCOMMANDLINE);

                var install = Task.Run(() => ExecuteInstall());
                Assert.True(install.Wait(TimeSpan.FromSeconds(60)));
                Assert.Equal(-2, install.Result);
            }
        }
    }
}
