/*
 * Builds a throwaway per-user product on disk and restarts the program's singletons on it, so a
 * test can run a command as the program would and then inspect files and registry. The constructor
 * writes Eikon.xml, EikonRoot.xml and UpdatesHistory.xml for one current folder and version, then
 * calls Start. AddBackupVersion and AddAddon change the tree and call Start again so EikonDM,
 * Parameters and the product manager reread it. Only one tree can be live at a time, because it
 * redirects the process-wide XDG_DATA_HOME. Dispose restores that variable, refreshes the
 * singletons and removes the temp folder.
 */
using System;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using QUADARIO.EikonDM;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;

namespace EikonDM.Tests.Controllers
{
    /// <summary>
    /// A per-user 4.x product in a temp folder that serves as LocalApplicationData (XDG_DATA_HOME under
    /// Mono), under "Minerex Calleria\Eikon Data".
    /// </summary>
    internal sealed class ProductTree : IDisposable
    {
        private const string SessionManager = @"SYSTEM\CurrentControlSet\Control\Session Manager";
        /// <summary>
        /// Recorded before the constructor creates the key, so Dispose deletes Session Manager only
        /// on a host where this tree made it.
        /// </summary>
        private readonly bool _sessionManagerMade = Registry.LocalMachine.OpenSubKey(SessionManager) == null;
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the value before
        /// the constructor overwrites it.
        /// </summary>
        private readonly string _oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly string _currentFolder;
        private readonly string[] _args;

        public string Root { get; }
        public string DataRoot { get; }
        public string InstallRoot { get; }

        public ProductTree(string currentFolder, string currentVersion, string preparedVersionXml, params string[] args)
        {
            _currentFolder = currentFolder;
            // A random folder name per tree keeps trees apart; tests also use the name to make
            // their registry keys unique.
            Root = Path.Combine(Path.GetTempPath(), "tree-" + Path.GetRandomFileName());
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Root);
            string company = Path.Combine(Root, "Minerex Calleria");
            DataRoot = Path.Combine(company, "Eikon Data");
            InstallRoot = Path.Combine(company, "Eikon");
            string bin = Path.Combine(InstallRoot, currentFolder, "Bin");
            Directory.CreateDirectory(DataRoot);
            Directory.CreateDirectory(bin);

            // Eikon.xml points back to EikonRoot.xml and names the current folder as
            // InstallFolder; the version also fills MSIProductVersion and the desktop entry, e.g.
            // DESK_4.0.40000.
            File.WriteAllText(Path.Combine(bin, "Eikon.xml"),
                "<Product><Name>Desk</Name><EikonRootXMLLocation>" + Path.Combine(DataRoot, "EikonRoot.xml") +
                "</EikonRootXMLLocation><ExcelTarget>x86</ExcelTarget><AppTempFolder>" + Path.Combine(company, "Eikon User", "Cache") + "</AppTempFolder><InstallFolder>" + Path.Combine(InstallRoot, currentFolder) + "</InstallFolder><MSIProductVersion>" + currentVersion + "</MSIProductVersion><InstallType>USER</InstallType><Version><Desktop>DESK_" + currentVersion + "</Desktop></Version></Product>");
            // preparedVersionXml is inserted raw between InstalledVersions and EikonXMLLocation,
            // and callers pass "" when there is no prepared version. For X and 4.0.1, Folders
            // holds one entry: Name X, Version 4.0.1, UseMSI 0.
            File.WriteAllText(Path.Combine(DataRoot, "EikonRoot.xml"),
                "<Product><CurrentVersion>" + currentVersion + "</CurrentVersion><InstalledVersions>" + currentVersion +
                "</InstalledVersions>" + preparedVersionXml +
                "<EikonXMLLocation>" + Path.Combine(bin, "Eikon.xml") + "</EikonXMLLocation>" +
                "<EikonExeLocation>" + Path.Combine(InstallRoot, "Eikon.exe") + "</EikonExeLocation>" +
                "<InstallType>USER</InstallType><Folders><Folder Name=\"" + currentFolder + "\" Version=\"" + currentVersion +
                "\" UseMSI=\"0\" /></Folders></Product>");
            // The history records one Install of the current version.
            File.WriteAllText(Path.Combine(DataRoot, "UpdatesHistory.xml"),
                "<UpdateHistory><Update><Action>Install</Action><Name>Desk</Name><Version>" + currentVersion + "</Version></Update></UpdateHistory>");

            // The machine key every Windows host has (pending renames at reboot are read there).
            Registry.LocalMachine.CreateSubKey(SessionManager).Dispose();

            _args = args;
            // _args is kept because every later Start rebuilds Parameters from it.
            Start();
        }

        /// <summary>
        /// The program's own start on the tree as it stands: registrations, EikonDM (made first within
        /// Parameters.Build), the command line, then the product state.
        /// </summary>
        private void Start()
        {
            // Order matters: registrations come first, then EikonDM rereads the root file, then
            // Parameters parses the arguments, and only then does the product manager recompute
            // products from the fresh state.
            NewEikonDmCode.Initialize();
            QUADARIO.EikonDM.EikonDM.Instance.Rebuild();
            Parameters.Instance.Build(_args);
            ObjectProvider.GetInstance<IProductManager>().UpdateProducts();
        }

        public string Data(string name)
        {
            return Path.Combine(DataRoot, name);
        }

        /// <summary>
        /// A backup version kept beside the current one, as an upgrade leaves it: listed in EikonRoot.xml,
        /// with its Eikon.xml (the current one's, for its folder and version) and its data folder.
        /// </summary>
        public void AddBackupVersion(string folder, string version)
        {
            var root = new XmlDocument();
            root.Load(Data("EikonRoot.xml"));
            var installed = root.SelectSingleNode("/Product/InstalledVersions");
            // Appends with a comma, so "4.0.40000" becomes "4.0.40000,4.0.30000".
            installed.InnerText += "," + version;
            var element = root.CreateElement("Folder");
            element.SetAttribute("Name", folder);
            element.SetAttribute("Version", version);
            element.SetAttribute("UseMSI", "0");
            root.SelectSingleNode("/Product/Folders").AppendChild(element);
            root.Save(Data("EikonRoot.xml"));
            // Read after the save from the same document, so this is the current version, not the
            // backup's.
            string current = root.SelectSingleNode("/Product/CurrentVersion").InnerText;
            Directory.CreateDirectory(Path.Combine(InstallRoot, folder, "Bin"));
            // Copies the current Eikon.xml and replaces every occurrence of the current version,
            // including MSIProductVersion and the DESK_ entry, then swaps the current install
            // folder path for the backup's.
            File.WriteAllText(Path.Combine(InstallRoot, folder, "Bin", "Eikon.xml"), File.ReadAllText(Path.Combine(InstallRoot, _currentFolder, "Bin", "Eikon.xml"))
                .Replace(current, version).Replace(Path.Combine(InstallRoot, _currentFolder), Path.Combine(InstallRoot, folder)));
            Directory.CreateDirectory(Data(folder));
            // Start runs again so EikonDM and the product manager see the new Folder entry.
            Start();
        }

        /// <summary>
        /// An add-on as installed: its file under Addons in the product folder, its setup folder (both
        /// spellings of its installation list the code looks for, its properties and control panel
        /// declaration) and its entry in Eikon.xml; its control panel key is written under HKCU.
        /// Returns its setup folder.
        /// </summary>
        public string AddAddon(string prefix, string name, string version, out string addonFile, out string controlPanelKey)
        {
            // The setup cache lives in the current folder's data folder, e.g. Data\X\Setup, and
            // each add-on gets a subfolder named by prefix plus version, such as TRADING1.0.
            string setup = Path.Combine(Data(_currentFolder), "Setup");
            string declared = Path.Combine(setup, prefix + version);
            // The item lists one file, Addons/<name>/<lowercase name>.dll, relative to the install
            // folder, matching addonFile below.
            string item = "<Item><Type>Addon</Type><Name>" + name + "</Name><ID>" + prefix + version + "</ID><Version>" + version + "</Version><Build>1</Build>" +
                "<Files><File>Addons/" + name + "/" + name.ToLowerInvariant() + ".dll</File></Files></Item>";
            Directory.CreateDirectory(Path.Combine(declared, "Registration"));
            // The same item is written under both file names, so whichever name the code reads
            // finds the same list.
            foreach (var list in new[] { "Add-on" + prefix + "Installation.xml", name.ToLowerInvariant() + "_installation.xml" })
                File.WriteAllText(Path.Combine(declared, list), item);
            addonFile = Path.Combine(InstallRoot, _currentFolder, "Addons", name, name.ToLowerInvariant() + ".dll");
            Directory.CreateDirectory(Path.GetDirectoryName(addonFile));
            File.WriteAllText(addonFile, "dll");

            string eikonXml = Path.Combine(InstallRoot, _currentFolder, "Bin", "Eikon.xml");
            var eikon = new XmlDocument();
            eikon.Load(eikonXml);
            eikon.DocumentElement.AppendChild(eikon.CreateElement("SetupCacheFolder")).InnerText = setup;
            // A new Add-ons element is appended on every call, so two AddAddon calls leave two
            // Add-ons elements, each holding one Add-on.
            eikon.SelectSingleNode("/Product/Version").AppendChild(eikon.CreateElement("Add-ons")).InnerXml = "<Add-on>" + prefix + version + "</Add-on>";
            eikon.Save(eikonXml);

            string component = "";
            // Every property gets the add-on name except ProductVersion, which gets the version,
            // and NoRemove, which gets 1.
            foreach (var property in new[] { "FriendlyVersionName", "ProductVersion", "ProductCode", "UpgradeCode", "ExcelTarget", "StringID",
                "ProductName", "HelpLink", "URLInfoAbout", "Publisher", "Comments", "Contact", "NoRemove", "UninstallString" })
                component += "<" + property + ">" + (property == "ProductVersion" ? version : property == "NoRemove" ? "1" : name) + "</" + property + ">";
            File.WriteAllText(Path.Combine(declared, prefix + "PropertiesDefault.xml"), "<Properties><Component name=\"" + prefix + "\">" + component + "</Component></Properties>");
            // The key ends with the tree's folder name plus the prefix, so it is unique per tree;
            // the .reg file below names the same key.
            controlPanelKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + Path.GetFileName(Root) + prefix;
            File.WriteAllText(Path.Combine(declared, "Registration", prefix + "_ControlPanelDeclaration_full.reg"),
                "Windows Registry Editor Version 5.00\r\n\r\n[HKEY_CURRENT_USER\\" + controlPanelKey + "]\r\n\"DisplayName\"=\"" + name + "\"\r\n");
            // The key is also created now, as an install would leave it, so a test can see the
            // command remove it.
            Registry.CurrentUser.CreateSubKey(controlPanelKey).SetValue("DisplayName", name);

            // Start runs again so the product manager picks up the edited Eikon.xml.
            Start();
            return declared;
        }

        public void Dispose()
        {
            // XDG_DATA_HOME is restored before the refresh, so the singletons rebuild against the
            // real environment rather than the tree about to be deleted.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldDataHome);
            NewEikonDmCode.Initialize();
            ObjectProvider.GetInstance<IProductManager>().UpdateProducts();
            QUADARIO.EikonDM.EikonDM.Instance.Rebuild();
            if (_sessionManagerMade)
                Registry.LocalMachine.DeleteSubKeyTree(SessionManager);
            // An IOException, such as one from a file still held open, is ignored, leaving the
            // temp folder behind rather than failing the test.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
