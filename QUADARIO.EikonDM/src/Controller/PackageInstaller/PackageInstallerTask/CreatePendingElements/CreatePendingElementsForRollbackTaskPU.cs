using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CreatePendingElements
{
    /// <summary>
    /// Create pending elements for rollback task PU (putting to client folder for the next step)
    /// </summary>
    internal class CreatePendingElementsForRollbackTaskPU : CreatePendingElementsForRollbackTask
    {
        /// <summary>
        /// No _useService, _waitAndPerformAction or _updateRegistry arguments are added for the PU
        /// rollback, so only the default parameters are passed.
        /// </summary>
        protected override string GetAdditionalParametersForPM()
        {
            using (new BlocLog("CreatePendingElementsForRollbackTaskPU.GetAdditionalParametersForPM"))
            {
                return string.Empty;
            }
        }
    }
}
