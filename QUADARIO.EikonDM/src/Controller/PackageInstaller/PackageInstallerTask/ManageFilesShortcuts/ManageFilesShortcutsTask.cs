/*
 * Runs shortcut preparation as three hooks in a fixed order: upgrade of add-ons only, then core,
 * then add-ons. It returns Succeeded if none of them throws. The base hooks throw
 * NotImplementedException, so a subclass must override all three, or Run fails at the first hook
 * that is not overridden.
 */
using System;

using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFilesShortcuts
{
    class ManageFilesShortcutsTask : PackageInstallerTask
    {
        #region PackageInstallerTask Members

        internal override int Run()
        {
            using (new BlocLog("ManageFilesShortcutsTask.Run"))
            {
                ManageShortcutsForUpgradeAddOnsOnly();
                ManageShortcutsCore();
                ManageShortcutsAddOns();

                return (int)ProcessReturnEnum.Succeeded;
            }
        }

        protected virtual void ManageShortcutsForUpgradeAddOnsOnly()
        {
            throw new NotImplementedException();
        }

        protected virtual void ManageShortcutsCore()
        {
            throw new NotImplementedException();
        }

        protected virtual void ManageShortcutsAddOns()
        {
            throw new NotImplementedException();
        }

        #endregion        
    }
}
