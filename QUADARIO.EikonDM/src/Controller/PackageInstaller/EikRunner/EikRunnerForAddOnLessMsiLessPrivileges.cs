/*
 * Adds no behaviour; it acts exactly like EikRunnerForAddOnLessMsi.
 */
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner
{
    internal class EikRunnerForAddOnLessMsiLessPrivileges : EikRunnerForAddOnLessMsi
    {
    }
}
