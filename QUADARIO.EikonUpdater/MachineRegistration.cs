using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AdminPortal.ModelsClient;
using QUADARIO.EikonUpdater.Interface;

namespace QUADARIO.EikonUpdater
{
    /// <summary>
    /// Asks the update server which version this machine may run, compares it with the installed,
    /// pending and backup versions, and downloads what differs into the ToInstall folder.
    /// </summary>
    public class MachineRegistration
    {
        public class InstalledVersionInfo
        {
            /// <summary>
            /// String IDs of the desktop and its add-ons.
            /// </summary>
            public HashSet<string> StringIdSet { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        }

        public class EikonInfo
        {
            public enum InstallationModeEnum
            {
                NormalMode,
                CitrixMode,
                PreinstallCitrixMode
            }

            public string UUID { get; set; }
            public string CookieName { get; set; }
            public string CookieValue { get; set; }
            public string UpdateServerURL { get; set; }
            public string ProxyServer { get; set; }
            public string ProxyUsername { get; set; }
            public string ProxyPassword { get; set; }
            public string DeploymentMode { get; set; }
            public bool IsSilentMode { get; set; }
            public InstallationModeEnum InstallationMode { get; set; }
            public List<InstalledVersionInfo> BackupInstalledVersionList { get; set; }
            public InstalledVersionInfo PendingInstallVersion { get; set; }
            public InstalledVersionInfo CurrentInstalledVersion { get; set; }
            /// <summary>
            /// Set after the user rolled back: an update equal to a backup is then not switched to.
            /// </summary>
            public bool RollbackFlag { get; set; }
            public bool IsDownloadResumeEnabled { get; set; }
            public string DownloadThrottle { get; set; }
            public bool IsInternetUrlEnabled { get; set; }
            public bool UseSha256 { get; set; }
            public bool UseHttps { get; set; }
            /// <summary>
            /// Seconds to wait for the server's answer; null keeps the default.
            /// </summary>
            public int? DownloadInfoTimeout { get; set; }
            public bool IsUpdateServiceEnable { get; set; }
            public string EikondmVersion { get; set; }
            public short InstallationMethod { get; set; }
            public bool UseMSI { get; set; }
        }

        public class CheckUpdateEventArgs : EventArgs
        {
            /// <summary>
            /// The offered version is a backup on this machine.
            /// </summary>
            public bool IsBackup { get; set; }
            /// <summary>
            /// Switch to the backup that holds the offered version.
            /// </summary>
            public bool canRollback { get; set; }
            public bool isNoUpdate { get; set; }
        }

        private readonly IUpdaterLogger _logger;
        private readonly DownloadManager _downloadManager;
        private int _checkupdateReturnCode;
        private List<string> _offeredStringIDs = new List<string>();

        public event EventHandler<CheckUpdateEventArgs> CheckUpdateCompleted;
        public event EventHandler CheckUpdateStopped;
        public event EventHandler<ProgressChangedEventArgs> CheckUpdateProgress;

        public MachineRegistration(IUpdaterLogger logger)
        {
            _logger = logger;
            _downloadManager = new DownloadManager(logger);
            _downloadManager.DownloadProgress += (sender, e) => CheckUpdateProgress?.Invoke(this, e);
        }

        /// <summary>
        /// False, with no event, when the server cannot be asked (GetCheckupdateReturnCode tells
        /// why). Otherwise raises CheckUpdateCompleted (no update, rollback, or all downloaded) or
        /// CheckUpdateStopped (a download failed) before returning true.
        /// </summary>
        public bool CheckForUpdate(EikonInfo eikonInfo, bool requestForDiff, string toInstallFolder)
        {
            var answer = Ask(eikonInfo, "CheckUpdate", requestForDiff);
            if (answer == null)
            {
                return false;
            }
            var offered = answer.Packages.Select(p => p.StringID).ToList();
            var current = StringIDs(eikonInfo.CurrentInstalledVersion);
            var args = new CheckUpdateEventArgs();

            if (offered.Count == 0 || current.SetEquals(offered))
            {
                args.isNoUpdate = true;
            }
            else if (StringIDs(eikonInfo.PendingInstallVersion).SetEquals(offered))
            {
                _checkupdateReturnCode = 5;
                args.isNoUpdate = true;
            }
            else if ((eikonInfo.BackupInstalledVersionList ?? new List<InstalledVersionInfo>()).Any(b => StringIDs(b).SetEquals(offered)))
            {
                args.IsBackup = true;
                args.isNoUpdate = eikonInfo.RollbackFlag;
                args.canRollback = !eikonInfo.RollbackFlag;
            }
            _logger.Information("Update server offers {0}: no update={1}, backup={2}.", string.Join(",", offered), args.isNoUpdate, args.IsBackup);

            if (args.isNoUpdate || args.canRollback)
            {
                CheckUpdateCompleted?.Invoke(this, args);
                return true;
            }

            _downloadManager.KeepCompleteFiles = eikonInfo.IsDownloadResumeEnabled;
            _downloadManager.Add(answer.Packages.Where(p => !current.Contains(p.StringID)), toInstallFolder);
            _downloadManager.Start();
            if (GetDownloadReturnCode() == 0)
            {
                CheckUpdateCompleted?.Invoke(this, args);
            }
            else
            {
                CheckUpdateStopped?.Invoke(this, EventArgs.Empty);
            }
            return true;
        }

        /// <summary>
        /// String ID of the core package the server offers when it differs from the installed one;
        /// empty otherwise or when the server cannot be asked.
        /// </summary>
        public string GetCoreUpdateVersion(EikonInfo eikonInfo)
        {
            var answer = Ask(eikonInfo, "CheckUpdate", false);
            var core = answer == null ? null : answer.Packages.FirstOrDefault(p => string.Equals(p.PackageType, "core", StringComparison.OrdinalIgnoreCase));
            return core == null || StringIDs(eikonInfo.CurrentInstalledVersion).Contains(core.StringID) ? string.Empty : core.StringID;
        }

        /// <summary>
        /// Registers a fresh install with the update server; true when the server accepted it.
        /// </summary>
        public bool RegisterFreshInstall(EikonInfo eikonInfo)
        {
            var server = CreateServerRequest(eikonInfo);
            var request = CreateRequest(eikonInfo, false);
            request.InstallationMode = eikonInfo.InstallationMode.ToString();
            request.IsUpdateServiceEnable = eikonInfo.IsUpdateServiceEnable;
            request.EikondmVersion = eikonInfo.EikondmVersion;
            request.InstallationMethod = eikonInfo.InstallationMethod;
            request.UseMSI = eikonInfo.UseMSI;
            return server.Post(eikonInfo.UpdateServerURL, "Register", ServerRequest.ToJson(request)) != null;
        }

        /// <summary>
        /// 0 update offered, 5 the offered version is pending a restart, 2 no server URL, the HTTP
        /// status of a refused request, 1 any other failure.
        /// </summary>
        public int GetCheckupdateReturnCode()
        {
            return _checkupdateReturnCode;
        }

        public int GetDownloadReturnCode()
        {
            return _downloadManager.ReturnCode;
        }

        public List<DownloadedPackageInfo> GetDownloadFilesWithResult()
        {
            return _downloadManager.GetDownloadedFilesWithResult();
        }

        /// <summary>
        /// String IDs of the version the server offered at the last check.
        /// </summary>
        public List<string> GetDownloadedStringIDs()
        {
            return new List<string>(_offeredStringIDs);
        }

        private UpdateAnswer Ask(EikonInfo eikonInfo, string action, bool requestForDiff)
        {
            var server = CreateServerRequest(eikonInfo);
            var answer = server.Ask(eikonInfo.UpdateServerURL, action, CreateRequest(eikonInfo, requestForDiff));
            _checkupdateReturnCode = server.ReturnCode;
            _offeredStringIDs = answer == null ? new List<string>() : answer.Packages.Select(p => p.StringID).ToList();
            return answer;
        }

        private ServerRequest CreateServerRequest(EikonInfo eikonInfo)
        {
            var server = _downloadManager.Server;
            server.CookieName = eikonInfo.CookieName;
            server.CookieValue = eikonInfo.CookieValue;
            server.TimeoutSeconds = eikonInfo.DownloadInfoTimeout;
            _downloadManager.SetProxy(eikonInfo.ProxyServer, eikonInfo.ProxyUsername, eikonInfo.ProxyPassword);
            return server;
        }

        private static UpdateRequest CreateRequest(EikonInfo eikonInfo, bool requestForDiff)
        {
            return new UpdateRequest
            {
                UUID = eikonInfo.UUID,
                DeploymentMode = eikonInfo.DeploymentMode,
                Installed = StringIDs(eikonInfo.CurrentInstalledVersion).ToList(),
                RequestForDiff = requestForDiff,
                UseSha256 = eikonInfo.UseSha256,
                UseHttps = eikonInfo.UseHttps,
                IsInternetUrlEnabled = eikonInfo.IsInternetUrlEnabled,
                DownloadThrottle = eikonInfo.DownloadThrottle
            };
        }

        private static HashSet<string> StringIDs(InstalledVersionInfo version)
        {
            return version == null ? new HashSet<string>() : version.StringIdSet;
        }
    }
}
