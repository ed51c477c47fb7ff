/*
 * List of EikInformation with filters on each item's workflow PackageType: "Product" gives the
 * core list and "Addon" the add-on list.
 */
using System.Collections.Generic;
using System.Linq;

namespace QUADARIO.EikonDM.Controller.PackageInstaller
{
    internal class EikInfoList : List<EikInformation>
    {
        internal List<EikInformation> GetCoreList()
        {
            return this.Where(item => item.InstallWorkflow.PackageType == "Product").ToList();
        }

        internal List<EikInformation> GetAddonList(string prefix = "")
        {
            if (string.IsNullOrEmpty(prefix))
                return this.Where(item => item.InstallWorkflow.PackageType == "Addon").ToList();

            // A non-empty prefix also keeps only add-ons whose StringId starts with it, using the
            // default culture-sensitive, case-sensitive comparison.
            return this.Where(item => item.InstallWorkflow.PackageType == "Addon" && item.InstallWorkflow.StringId.StartsWith(prefix)).ToList();
        }
    }
}
