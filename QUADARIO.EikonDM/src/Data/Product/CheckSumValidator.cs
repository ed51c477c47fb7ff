/*
 * Finds the product's 4.x paths, loads the EikonXml file they name, selects the add-on string IDs
 * to check, and passes these with the install and setup folders to FileUtilities.ValidateCheckSum.
 * The result of that call is returned. A missing product, paths of another type, an unreadable xml
 * file or a missing Version each give false before any file is checked.
 */
using System.Collections.Generic;
using System.Linq;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM.Data.Product
{
    /// <summary>
    /// Checks the installed files of a product against the FilesHash.xml lists of its setup
    /// folder (the core's and those of its add-ons that the condition checker selects).
    /// </summary>
    internal class CheckSumValidator : ICheckSumValidator
    {
        public bool CheckCurrentProduct(ICheckSumConditionChecker conditionChecker = null)
        {
            var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
            // The as cast leaves paths null for paths that are not EikonPath4X. The && below then
            // returns false without calling CheckPaths.
            var paths = product == null || product.Info == null ? null : product.Info.Paths as EikonPath4X;
            return paths != null && CheckPaths(paths, conditionChecker);
        }

        public bool CheckPaths(EikonPath4X paths, ICheckSumConditionChecker conditionChecker = null)
        {
            EikonXml eikonXml;
            if (!ObjectProvider.GetInstance<IXmlSerializer>().TryLoad(paths.EikonXmlFile, out eikonXml) || eikonXml.Version == null)
                return false;
            // The checker is initialised from this same xml, so the set it holds belongs to this
            // product.
            if (conditionChecker != null)
                conditionChecker.Initialize(eikonXml);
            // With no checker, every non-empty add-on ID is passed on. With a checker, only the
            // IDs it accepts are passed.
            var addOns = (eikonXml.Version.AddOns ?? new List<EikonAddOnNode>())
                .Select(a => a.Text)
                .Where(id => !string.IsNullOrEmpty(id) && (conditionChecker == null || conditionChecker.ShouldCheck(id)))
                .ToList();
            return FileUtilities.ValidateCheckSum(paths.InstallFolder, paths.SetupFolder, addOns);
        }
    }
}
