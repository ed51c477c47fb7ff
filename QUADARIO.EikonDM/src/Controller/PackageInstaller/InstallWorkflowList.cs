/*
 * List of InstallWorkflow with filters on PackageType: "Product" for core packages and "Addon" for
 * add-ons.
 */
using System.Collections.Generic;
using System.Linq;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Controller.PackageInstaller
{
    internal class InstallWorkflowList : List<InstallWorkflow>
    {
        internal List<InstallWorkflow> GetCoreList()
        {
            return this.Where(item => item.PackageType == "Product").ToList();
        }

        internal List<InstallWorkflow> GetAddonList(string prefix = "")
        {
            if (string.IsNullOrEmpty(prefix))
                return this.Where(item => item.PackageType == "Addon").ToList();

            // Example: prefix "AB" keeps an add-on with StringId "ABC" but not one with "xAB"; a
            // null or empty prefix returns every add-on.
            return this.Where(item => item.PackageType == "Addon" && item.StringId.StartsWith(prefix)).ToList();
        }
    }
}
