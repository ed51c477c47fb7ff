using System;
using System.IO;
using Microsoft.Win32;
using QUADARIO.EikonDM;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;

namespace EikonDM.Tests.Controllers
{
    /// <summary>
    /// A per-user 4.x product in a temp folder that serves as LocalApplicationData (XDG_DATA_HOME under
    /// Mono). ProductManager finds EikonRoot.xml under "Fabrikam\Eikon Data" while EikonPath4X derives
    /// the data folders under "Northwind Markets\Eikon Data": the first is a link to the second.
    /// </summary>
    internal sealed class ProductTree : IDisposable
    {
        private const string SessionManager = @"SYSTEM\CurrentControlSet\Control\Session Manager";
        private readonly bool _sessionManagerMade = Registry.LocalMachine.OpenSubKey(SessionManager) == null;
        private readonly string _oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public string Root { get; }
        public string DataRoot { get; }
        public string InstallRoot { get; }

        public ProductTree(string currentFolder, string currentVersion, string preparedVersionXml, params string[] args)
        {
            Root = Path.Combine(Path.GetTempPath(), "t10-" + Path.GetRandomFileName());
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Root);
            string company = Path.Combine(Root, "Northwind Markets");
            DataRoot = Path.Combine(company, "Eikon Data");
            InstallRoot = Path.Combine(company, "Eikon");
            string bin = Path.Combine(InstallRoot, currentFolder, "Bin");
            Directory.CreateDirectory(DataRoot);
            Directory.CreateDirectory(bin);
            System.Diagnostics.Process.Start("ln", "-s \"" + company + "\" \"" + Path.Combine(Root, "Fabrikam") + "\"").WaitForExit();

            File.WriteAllText(Path.Combine(bin, "Eikon.xml"),
                "<Product><Name>Desk</Name><EikonRootXMLLocation>" + Path.Combine(DataRoot, "EikonRoot.xml") +
                "</EikonRootXMLLocation><ExcelTarget>x86</ExcelTarget><AppTempFolder>" + Path.Combine(company, "Eikon User", "Cache") + "</AppTempFolder><InstallFolder>" + Path.Combine(InstallRoot, currentFolder) + "</InstallFolder><MSIProductVersion>" + currentVersion + "</MSIProductVersion><InstallType>USER</InstallType><Version><Desktop>DESK_" + currentVersion + "</Desktop></Version></Product>");
            File.WriteAllText(Path.Combine(DataRoot, "EikonRoot.xml"),
                "<Product><CurrentVersion>" + currentVersion + "</CurrentVersion><InstalledVersions>" + currentVersion +
                "</InstalledVersions>" + preparedVersionXml +
                "<EikonXMLLocation>" + Path.Combine(bin, "Eikon.xml") + "</EikonXMLLocation>" +
                "<EikonExeLocation>" + Path.Combine(InstallRoot, "Eikon.exe") + "</EikonExeLocation>" +
                "<InstallType>USER</InstallType><Folders><Folder Name=\"" + currentFolder + "\" Version=\"" + currentVersion +
                "\" UseMSI=\"0\" /></Folders></Product>");
            File.WriteAllText(Path.Combine(DataRoot, "UpdatesHistory.xml"),
                "<UpdateHistory><Update><Action>Install</Action><Name>Desk</Name><Version>" + currentVersion + "</Version></Update></UpdateHistory>");

            // The machine key every Windows host has (pending renames at reboot are read there).
            Registry.LocalMachine.CreateSubKey(SessionManager).Dispose();

            // The program's own start: registrations, then the command line, then the product state.
            NewEikonDmCode.Initialize();
            Parameters.Instance.Build(args);
            ObjectProvider.GetInstance<IProductManager>().UpdateProducts();
        }

        public string Data(string name)
        {
            return Path.Combine(DataRoot, name);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldDataHome);
            NewEikonDmCode.Initialize();
            ObjectProvider.GetInstance<IProductManager>().UpdateProducts();
            if (_sessionManagerMade)
                Registry.LocalMachine.DeleteSubKeyTree(SessionManager);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
