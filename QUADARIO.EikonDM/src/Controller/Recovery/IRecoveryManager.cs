/*
 * Restores a previously installed product: the product to recover and the backed-up root and exe
 * XML are set as properties, DoWork and RecoverPreviousProduct return int results, and Monitor
 * takes an Uninstaller.
 */
using QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Data.Product;

namespace QUADARIO.EikonDM.Controller.Recovery
{
    internal interface IRecoveryManager 
    {
        Product ToBeRecoveryProduct { get; set; }
        EikonRootXml BackupEikonRootXml { get; set; }
        EikonExeXml BackupEikonExeXml { get; set; }

        int DoWork();
        void Monitor(Uninstaller uninstaller);
        void ClearTask();
        int RecoverPreviousProduct();
    }
}
