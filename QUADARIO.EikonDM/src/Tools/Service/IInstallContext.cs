/*
 * Creates install contexts from a log file path and command-line arguments and exposes the
 * underlying InstallContext.
 */
using System.Configuration.Install;

namespace QUADARIO.EikonDM.Tools.Service
{
    interface IInstallContext
    {
        IInstallContext Create(string logFilePath, string[] commandLine);
        InstallContext Instance { get; }
    }
}
