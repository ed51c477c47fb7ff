using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using EikonDM.Tests.Controllers;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Communication;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using UpdateServer;
using Xunit;

namespace EikonDM.Tests.Updates
{
    /// <summary>
    /// The update jobs as the program runs them: Parameters.Build (in ProductTree), then
    /// CommandExecutor in silent mode, on a per-user product tree, against the update-server
    /// stand-in on 127.0.0.1 named in _registerInformation or in the setup cache's UpdatesList.json.
    /// </summary>
    public class UpdateJobTests : IDisposable
    {
        private readonly string _serverRoot = Path.Combine(Path.GetTempPath(), "update-" + Guid.NewGuid().ToString("N"));
        private readonly UpdateServerStandIn _server;
        private readonly string _pipe = "update" + Guid.NewGuid().ToString("N");
        private string _received;

        public UpdateJobTests()
        {
            Directory.CreateDirectory(_serverRoot);
            _server = new UpdateServerStandIn(_serverRoot);
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_serverRoot, true);
        }

        // LISTPRODUCTUPDATE and INSTALL_LOCALIZATION_ADDON take the whole pipe message, not its parameter alone.
        private string RegisterInformation()
        {
            return "_registerInformation={\"message\":{\"command\":\"ProductStart\",\"parameter\":{\"cookiename\":\"sess\",\"cookievalue\":\"abc\",\"uuid\":\"uuid-1\",\"updaterserverurl\":\"" + _server.Url + "\"}}}";
        }

        // Runs the job while the test reads the first message sent on _pipename.
        private int RunWithPipe(string execute)
        {
            var reader = Task.Run(() => Pipe.ReadData(@"\\.\pipe\" + _pipe, ref _received));
            Thread.Sleep(500);
            int result = CommandExecutor.Instance.ExecuteCommandString(execute, QUADARIO.EikonDM.EikonDM.Instance);
            Assert.True(reader.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(0, reader.Result);
            return result;
        }

        [Fact]
        public void ListProductUpdate_SendsTheCoreVersionTheServerOffers()
        {
            File.WriteAllText(Path.Combine(_serverRoot, "CheckUpdate"), "{\"Packages\":[{\"StringID\":\"EIKON4.0.50000\",\"PackageType\":\"Core\"}]}");
            using (var tree = new ProductTree("X", "4.0.40000", "", "_execute=LISTPRODUCTUPDATE", "_silentMode=1", "_pipename=" + _pipe, RegisterInformation()))
            {
                Assert.Equal(0, RunWithPipe("LISTPRODUCTUPDATE"));
                Assert.Equal("ListProductUpdateDone|EIKON|4.0.50000", _received);
                Assert.Equal("/CheckUpdate", _server.Requests[0].Path);
                Assert.Equal("sess=abc", _server.Requests[0].Cookie);
            }
        }

        [Fact]
        public void InstallUpdate_DownloadsTheListedAddonAndWritesItsWorkflow()
        {
            File.WriteAllText(Path.Combine(_serverRoot, "xl.exe"), "setup");
            using (var tree = new ProductTree("X", "4.0.40000", "", "_execute=INSTALLUPDATE", "_silentMode=1", "_pipename=" + _pipe))
            {
                string setup = Path.Combine(tree.Data("X"), "Setup");
                Directory.CreateDirectory(setup);
                File.WriteAllText(Path.Combine(setup, "UpdatesList.json"), "{\"Component\":[{\"StringID\":\"XL1.0\",\"FileName\":\"xl.exe\",\"Url\":\"" + _server.Url + "xl.exe\"}]}");
                string eikonXml = Path.Combine(tree.InstallRoot, "X", "Bin", "Eikon.xml");
                File.WriteAllText(eikonXml, File.ReadAllText(eikonXml).Replace("</Product>", "<SetupCacheFolder>" + setup + "</SetupCacheFolder></Product>"));
                ObjectProvider.GetInstance<IProductManager>().UpdateProducts();

                // The last step relaunches the entry executable on the workflow; the test domain has
                // no entry assembly, so that start fails and the job returns -2.
                Assert.Equal(-2, RunWithPipe("INSTALLUPDATE"));

                Assert.Contains("\"OnDownloadStarted\"", _received);
                string downloaded = tree.Data(Path.Combine("ToInstall", "xl.exe"));
                Assert.Equal("setup", File.ReadAllText(downloaded));
                var workflow = new XmlDocument();
                workflow.Load(tree.Data(Path.Combine("ToInstall", "DirectWorkflow.xml")));
                Assert.Equal(downloaded, workflow.SelectSingleNode("/install/run/@filename").Value);
                Assert.Equal(downloaded, workflow.SelectSingleNode("/install/delete/@filename").Value);
            }
        }

        [Fact]
        public void InstallLocalizationAddon_DownloadsThePackAndRunsItsInstaller()
        {
            // The pack's installer: a console program that leaves a mark and exits 0.
            string mark = Path.Combine(_serverRoot, "installed");
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("lp"), AssemblyBuilderAccess.Save, _serverRoot);
            var type = assembly.DefineDynamicModule("lp", "lp.exe").DefineType("Setup");
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(int), Type.EmptyTypes);
            var il = main.GetILGenerator();
            il.Emit(OpCodes.Ldstr, mark);
            il.Emit(OpCodes.Ldstr, "ja-JP");
            il.Emit(OpCodes.Call, typeof(File).GetMethod("WriteAllText", new[] { typeof(string), typeof(string) }));
            il.Emit(OpCodes.Ldc_I4_0);
            il.Emit(OpCodes.Ret);
            type.CreateType();
            assembly.SetEntryPoint(main, PEFileKinds.ConsoleApplication);
            assembly.Save("lp.exe");
            File.WriteAllText(Path.Combine(_serverRoot, "Addon"), "{\"Packages\":[{\"StringID\":\"LPja-JP\",\"PackageType\":\"Addon\",\"FileName\":\"lp.exe\",\"Url\":\"" + _server.Url + "lp.exe\"}]}");
            using (var tree = new ProductTree("X", "4.0.40000", "", "_execute=INSTALL_LOCALIZATION_ADDON", "_silentMode=1", "_updateTitle=*Language Pack*[ja-JP]*", RegisterInformation()))
            {
                // An installed 4.x product also has its location files and Eikon.exe.xml.
                string bin = Path.Combine(tree.InstallRoot, "X", "Bin");
                File.WriteAllText(Path.Combine(bin, "EikonRootXMLLocation.xml"), "<Root><Location>" + tree.Data("EikonRoot.xml") + "</Location></Root>");
                File.WriteAllText(Path.Combine(bin, "TRD_location.xml"), "<Root><Location>" + Path.Combine(bin, "Eikon.xml") + "</Location></Root>");
                File.WriteAllText(Path.Combine(tree.InstallRoot, "Eikon.exe.xml"), "<Eikon><BinFolder>" + bin + "</BinFolder></Eikon>");
                ObjectProvider.GetInstance<IProductManager>().UpdateProducts();

                Assert.Equal(0, CommandExecutor.Instance.ExecuteCommandString("INSTALL_LOCALIZATION_ADDON", QUADARIO.EikonDM.EikonDM.Instance));

                Assert.Equal("ja-JP", File.ReadAllText(mark));
                Assert.Equal("/Addon", _server.Requests[0].Path);
                Assert.Contains("\"LPja-JP\"", _server.Requests[0].Body);
                Assert.False(Directory.Exists(tree.Data("ToInstall")));
            }
        }

        [Fact]
        public void InstallLocalizationAddon_WithAFailingRunBeforeACheck_ReportsTheFailure()
        {
            // The pack as a 7-Zip .eik (extracted with the 7z.exe beside the program): an add-on
            // workflow whose run action fails (its setup.exe is missing), then a check node.
            string package = Path.Combine(_serverRoot, "package"), sevenZip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");
            Directory.CreateDirectory(package);
            File.WriteAllText(Path.Combine(package, "InstallWorkflow.xml"), "<install PackageType=\"Addon\" ExcelTarget=\"any\" StringID=\"LPja-JP\"><run filename=\"setup.exe\" /><check /></install>");
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("7z", "a ../lp.eik .") { WorkingDirectory = package, UseShellExecute = false }).WaitForExit();
            File.WriteAllText(Path.Combine(_serverRoot, "Addon"), "{\"Packages\":[{\"StringID\":\"LPja-JP\",\"PackageType\":\"Addon\",\"FileName\":\"lp.eik\",\"Url\":\"" + _server.Url + "lp.eik\"}]}");
            using (var tree = new ProductTree("X", "4.0.40000", "", "_execute=INSTALL_LOCALIZATION_ADDON", "_silentMode=1", "_updateTitle=*Language Pack*[ja-JP]*", RegisterInformation()))
            {
                try
                {
                    System.Diagnostics.Process.Start("ln", "-sf /usr/bin/7z \"" + sevenZip + "\"").WaitForExit();
                    string bin = Path.Combine(tree.InstallRoot, "X", "Bin");
                    File.WriteAllText(Path.Combine(bin, "EikonRootXMLLocation.xml"), "<Root><Location>" + tree.Data("EikonRoot.xml") + "</Location></Root>");
                    File.WriteAllText(Path.Combine(bin, "TRD_location.xml"), "<Root><Location>" + Path.Combine(bin, "Eikon.xml") + "</Location></Root>");
                    File.WriteAllText(Path.Combine(tree.InstallRoot, "Eikon.exe.xml"), "<Eikon><BinFolder>" + bin + "</BinFolder></Eikon>");
                    ObjectProvider.GetInstance<IProductManager>().UpdateProducts();
                    Assert.Equal(-320, CommandExecutor.Instance.ExecuteCommandString("INSTALL_LOCALIZATION_ADDON", QUADARIO.EikonDM.EikonDM.Instance));
                }
                finally
                {
                    File.Delete(sevenZip);
                }
            }
        }
    }
}
