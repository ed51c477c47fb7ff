/*
 * Per-user variant of the INSL uninstaller: it removes the keys in the *PerUser*.reg file without
 * applying them for all users, and inherits every other step.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller
{
    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Compiler generated code.")]
    internal class UninstallerForINSLAddOnPU : UninstallerForINSLAddOn
    {
        protected override string GetRegistryPattern()
        {
            return "*PerUser*.reg";
        }

        protected override bool IsInsertlinkRegistryForAllUsers()
        {
            return false;
        }
    }
}
