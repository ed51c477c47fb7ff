using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using QUADARIO.EikonUpdater;
using QUADARIO.EikonDM.Configuration;
using UpdateServer;
using Xunit;

namespace EikonDM.Tests.Updater
{
    public class UpdaterTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own temporary root, so tests running side by side never
        /// share server files or a ToInstall folder.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "pupd-" + Guid.NewGuid().ToString("N"));
        private readonly string _toInstall;
        private readonly UpdateServerStandIn _server;
        private readonly string _coreSha256;

        public UpdaterTests()
        {
            // The program's registrations, which the EikonDM logger that UpdaterLogger writes to needs.
            QUADARIO.EikonDM.NewEikonDmCode.Initialize();
            _toInstall = Path.Combine(_root, "ToInstall");
            Directory.CreateDirectory(Path.Combine(_root, "server", "files"));
            File.WriteAllText(Path.Combine(_root, "server", "files", "core.eik"), "core package");
            using (var sha = SHA256.Create())
            {
                // The digest comes out as 64 uppercase hex characters with the dashes removed. The
                // download test passes it lowercased, so the checksum check has to ignore case.
                _coreSha256 = BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(Path.Combine(_root, "server", "files", "core.eik")))).Replace("-", "");
            }
            _server = new UpdateServerStandIn(Path.Combine(_root, "server"));
            // Only the core package carries a checksum. The XL1.0 addon names xl.eik, but no such
            // file is written under server/files.
            File.WriteAllText(Path.Combine(_root, "server", "CheckUpdate"),
                "{\"Packages\":[{\"StringID\":\"EIKON4.1.2\",\"PackageType\":\"Core\",\"FileName\":\"core.eik\",\"Url\":\"" + _server.Url +
                "files/core.eik\",\"Checksum\":\"" + _coreSha256 + "\"},{\"StringID\":\"XL1.0\",\"PackageType\":\"Addon\",\"FileName\":\"xl.eik\",\"Url\":\"" + _server.Url + "files/xl.eik\"}]}");
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Builds a registration whose current version holds exactly the given StringIDs. Its
        /// pending version and backup list start out empty.
        /// </summary>
        private MachineRegistration.EikonInfo Info(params string[] installed)
        {
            var current = new MachineRegistration.InstalledVersionInfo();
            foreach (var id in installed)
            {
                current.StringIdSet.Add(id);
            }
            return new MachineRegistration.EikonInfo
            {
                UUID = "uuid-1", CookieName = "sess", CookieValue = "abc", UpdateServerURL = _server.Url,
                CurrentInstalledVersion = current, PendingInstallVersion = new MachineRegistration.InstalledVersionInfo(),
                BackupInstalledVersionList = new List<MachineRegistration.InstalledVersionInfo>()
            };
        }

        [Fact]
        public void CheckForUpdateSwitchesToAMatchingBackup()
        {
            var registration = new MachineRegistration(new UpdaterLogger());
            MachineRegistration.CheckUpdateEventArgs completed = null;
            registration.CheckUpdateCompleted += (sender, e) => completed = e;
            var info = Info("EIKON4.0.9");
            // This backup holds exactly the IDs the server offers (EIKON4.1.2 and XL1.0), so the
            // check can switch to it and offer rollback instead of downloading.
            info.BackupInstalledVersionList.Add(Info("EIKON4.1.2", "XL1.0").CurrentInstalledVersion);

            Assert.True(registration.CheckForUpdate(info, false, _toInstall));

            // completed stays null unless CheckUpdateCompleted was raised before CheckForUpdate
            // returned. If the event comes later, this line throws.
            Assert.True(completed.canRollback);
        }

        [Fact]
        public void CheckForUpdateFailsWithoutServerUrl()
        {
            var registration = new MachineRegistration(new UpdaterLogger());
            var info = Info("EIKON4.0.9");
            info.UpdateServerURL = "";

            // An empty server URL has to fail before any request is made, with return code 2.
            Assert.False(registration.CheckForUpdate(info, false, _toInstall));

            Assert.Equal(2, registration.GetCheckupdateReturnCode());
        }

        /// <summary>
        /// completed is copied from done right after Start returns. Only a DownloadCompleted raised
        /// synchronously inside Start is seen.
        /// </summary>
        private DownloadManager StartDownload(string checksum, out bool completed)
        {
            var manager = new DownloadManager(new UpdaterLogger());
            bool done = false;
            manager.DownloadCompleted += (sender, e) => done = true;
            manager.Add(new DownloadManager.FileDownloadInfo { FileName = "core.eik", Url = _server.Url + "files/core.eik", PathToSave = _toInstall, Checksum = checksum });
            manager.Start();
            completed = done;
            return manager;
        }

        [Fact]
        public void DownloadCompletesWithAGoodChecksum()
        {
            bool completed;
            var manager = StartDownload(_coreSha256.ToLowerInvariant(), out completed);

            Assert.True(completed);
            Assert.Equal(new[] { Path.Combine(_toInstall, "core.eik") }, manager.GetDownloadedFiles());
        }

        [Fact]
        public void DownloadIsRefusedForABadChecksum()
        {
            bool completed;
            // A 32-character hex string never matches, because a SHA-256 digest is 64 hex
            // characters.
            var manager = StartDownload("0123456789abcdef0123456789abcdef", out completed);

            Assert.False(completed);
            Assert.Empty(manager.GetDownloadedFiles());
            Assert.Equal(DownloadState.Failed, manager.GetDownloadedFilesWithResult().Single().Result);
            // A refused download must not leave the file in the save folder.
            Assert.False(File.Exists(Path.Combine(_toInstall, "core.eik")));
        }
    }
}
