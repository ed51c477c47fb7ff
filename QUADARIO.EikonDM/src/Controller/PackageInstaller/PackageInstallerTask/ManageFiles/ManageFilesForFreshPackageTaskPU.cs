/*
 * Overrides only the UpdateService hook, which UpdateEikonXml reads when it rebuilds the Features
 * list after Run's file moves.
 */
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFiles
{
    /// <summary>
    /// Same steps as the base task, except Eikon.xml records UpdateService as "false".
    /// </summary>
    class ManageFilesForFreshPackageTaskPU : ManageFilesForFreshPackageTask
    {
        protected override string GetUpdateServiceValue()
        {
            // PublicAPI is always written as "false" by the base, so with this override both
            // features come out "false".
            return "false";
        }
    }
}
