/*
 * Read-only view of the host installer's state. It exposes the host WPF window, install and
 * upgrade flags, and product info for the current, target and existing products. It also gives log
 * paths, the command line and proxy credentials. Setting access goes through named lookups,
 * writes, version lookups and source flushing.
 */
using System.Windows;

namespace QUADARIO.SystemTest.External
{
     public interface IEikonDMInfo
    {
        /// <summary>
        /// This is a WPF Window, so code touching it must run on the thread that owns its
        /// dispatcher.
        /// </summary>
        Window EikonDMWindow { get; }

        string ExePath { get; }
        bool IsRunningSystemtestStandalone { get; }

        bool IsUninstallXTra5 { get; }
        
        bool IsInPrerequisiteCheckMode { get; }

        bool IsInUpgradeMode { get; }
        bool IsInstallMode { get; }
        bool IsProductInstalled { get; }
        bool IsInstalled { get; }

        string ProductCode { get; }
        IProductInfo Product { get; }
        IProductInfo TargetProduct { get; }
        IProductInfo ExistingProduct { get; }

        string InstallationGuid { get; }
        string LogPath { get; }
        string LogFilename { get; }
        string[] CommandLine { get; }
        string GetProperty(string name);

        string Title { get; }
        string ConnectionType { get; }
        string ExcelTargetToInstall { get; }
        string CurrentInstallFolder { get; }

        string GetSettingValue(string name);
        string GetSettingVersionValue(bool expand, string name);
        string SetSettingValue(string source, string name, string value);
        string CpUrlToHttpUrl(string cpUrl);
        void FlushSource(string source);
        string ProxyServerUrl { get; }
        string ProxyUsername { get; }
        string ProxyPassword { get; }
    }
}
