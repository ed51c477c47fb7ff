/*
 * Groups backup, current and target product info with the update history XML, the root XML and the
 * installing paths. It also holds three settable flags and a settable registry update value that
 * callers can change.
 */
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Data;
using Reg = QUADARIO.EikonDM.Tools.Reg;

namespace QUADARIO.EikonDM.Controller.Info
{
    /// <summary>
    /// High-level interface to retrieve and update current, backup and target information
    /// </summary>
    public interface IInstallInfo
    {
        IProductInfo Backup { get; }
        IProductInfo Current { get; }
        IProductInfo Target { get; }

        UpdateHistoryXml UpdateHistoryXml { get; }
        EikonRootXml EikonRootXml { get; }

        EikonPath InstallingPaths { get; }

        bool IsCmdInstallLocalizationAddOn { get; set; }
        bool IsSwitchCompleted { get; set; }
        bool IsRecovered { get; set; }

        Reg.UpdateRegistryValue UpdateRegistryValue { get; set; }
    }
}
