/*
 * Runs the same cleanup, but each routed failure becomes a trace line with the message and error
 * code, so Run continues to the next step instead of aborting.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.RemovePendingElements
{
    internal class RemoveCurrentPendingElementTaskNoThrow : RemoveCurrentPendingElementTask
    {
        #region implements RemoveCurrentPendingElementTask

        protected override void ThrowUpgradeException(int errorCode, string errorMessage)
        {
            using (new BlocLog("RemoveCurrentPendingElementTaskNoThrow.ThrowUpgradeException"))
            {
                ObjectProvider.GetInstance<ILogger>().Trace("{0} with errorcode: {1}", errorMessage, errorCode);
            }
        }

        #endregion
    }
}
