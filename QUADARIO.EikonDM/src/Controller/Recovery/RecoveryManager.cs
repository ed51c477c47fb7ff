/*
 * Records undo steps while an uninstaller runs and can replay them. Monitor subscribes to four
 * "before" events of one uninstaller, and each handler appends a recovery task that carries the
 * event's data. DoWork runs the recorded tasks in order and stops at the first nonzero result.
 * RecoverPreviousProduct is a separate path: it runs the cleanup manager's recovery cleanup, then
 * reinstalls ToBeRecoveryProduct using the backup XML properties, which must be set first.
 * ClearTask drops the recorded tasks and detaches from the uninstaller.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller;
using QUADARIO.EikonDM.Controller.Reinstaller;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.Recovery
{
    internal class RecoveryManager : IRecoveryManager
    {
        #region private members

        /// <summary>
        /// Created on first read of Instance. The constructor is protected, so other code reaches
        /// the object here or through a subclass.
        /// </summary>
        private static IRecoveryManager _instance;
        private Uninstaller _currentUninstaller;
        private readonly List<RecoveryTask> _tasks;

        internal static IRecoveryManager Instance
        {
            get { return _instance ?? (_instance = new RecoveryManager()); }
        }

        public Product ToBeRecoveryProduct { get; set; }

        public EikonRootXml BackupEikonRootXml { get; set; }

        public EikonExeXml BackupEikonExeXml { get; set; }

        #endregion

        protected RecoveryManager()
        {
            _tasks = new List<RecoveryTask>();
        }

        #region public 

        /// <summary>
        /// Returns 0 when the list is empty or every task returns 0. Otherwise it returns the first
        /// nonzero code. For example, tasks returning 0, 3, 0 give 3, and the third task never
        /// runs. Tasks stay in the list after running, so a second call runs them all again.
        /// </summary>
        public int DoWork()
        {
            if (_tasks == null)
            {
                return 0;
            }

            int returnValue = 0;
            foreach (RecoveryTask recoveryTask in _tasks)
            {
                returnValue = recoveryTask.Run();
                if (returnValue != 0)
                {
                    break;
                }
            }

            return returnValue;
        }

        public void Monitor(Uninstaller uninstaller)
        {
            // Detaches from the previous uninstaller first, so it can add no more tasks. If the
            // same uninstaller is passed again, its handlers end up attached once rather than
            // twice.
            Ignore(_currentUninstaller);

            _currentUninstaller = uninstaller;
            _currentUninstaller.BeforeUninstallControlPanel += BeforeUninstallControlPanel;
            _currentUninstaller.BeforeUninstallMSI += BeforeUninstallMSI;
            _currentUninstaller.BeforeUninstallRegistryKeys += BeforeUninstallRegistryKeys;
            _currentUninstaller.BeforeUninstallShortcuts += BeforeUninstallShortcuts;
        }

        public void ClearTask()
        {
            _tasks.Clear();
            // The field keeps its reference after this call. A later Ignore on it removes handlers
            // that are already gone, which has no effect.
            Ignore(_currentUninstaller);
        }

        public int RecoverPreviousProduct()
        {
            // Having no product to recover returns 0, the same code as success.
            if (null == ToBeRecoveryProduct)
            {
                return 0;
            }

            //before recover to previous version, clean up application temporary directory  
            ICleanupManager cleanupManager = ObjectProvider.GetInstance<ICleanupManager>();

            cleanupManager.DoCleanupForRecovery();
            return Reinstall(ToBeRecoveryProduct);
        }

        protected virtual int Reinstall(Product targetProduct)
        {
            using (new BlocLog("RecoveryManager.Reinstall"))
            {
                ProductReinstaller reinstaller = ReinstallerManager.GetReinstaller(targetProduct, BackupEikonRootXml,
                    BackupEikonExeXml);

                // When no reinstaller is found for the product, the result is 0, as if the
                // reinstall succeeded.
                return null == reinstaller ? 0 : reinstaller.Run();
            }
        }
        #endregion

        #region private methods

        private void Ignore(Uninstaller uninstaller)
        {
            // Needed for the first Monitor call, when no uninstaller has been attached yet.
            if (null == uninstaller)
            {
                return;
            }

            uninstaller.BeforeUninstallControlPanel -= BeforeUninstallControlPanel;
            uninstaller.BeforeUninstallMSI -= BeforeUninstallMSI;
            uninstaller.BeforeUninstallRegistryKeys -= BeforeUninstallRegistryKeys;
            uninstaller.BeforeUninstallShortcuts -= BeforeUninstallShortcuts;
        }

        //when uninstaller is about to delete shortcuts, add RecoveryTaskForShortcuts to recovery tasks list
        private void BeforeUninstallShortcuts(object sender, BeforeUninstallShortcutsEventArgs e)
        {
            // Tasks are appended, so DoWork replays them in the order the uninstaller raised the
            // events, not in reverse.
            _tasks.Add(new RecoveryTaskForShortcuts(e.ShortcutInfo));
        }

        //when uninstaller is about to delete regkeys, add RecoveryTaskForRegistry to recovery tasks list
        private void BeforeUninstallRegistryKeys(object sender, BeforeUninstallRegistryKeysEventArgs e)
        {
            _tasks.Add(new RecoveryTaskForRegistry(e.RegFile));
        }

        //when uninstaller is about to uninstall MSI, add RecoveryTaskForMSI to recovery tasks list
        private void BeforeUninstallMSI(object sender, BeforeUninstallMSIEventArgs e)
        {
            _tasks.Add(new RecoveryTaskForMSI(e.PathToMSI));
        }

        //when uninstaller is about to uninstall control panel, add RecoveryTaskForControlPanel to recovery tasks list
        private void BeforeUninstallControlPanel(object sender, BeforeUninstallControlPanelEventArgs e)
        {
            _tasks.Add(new RecoveryTaskForControlPanel(e.ControlPanelInfo));
        }
        #endregion
    }
}
