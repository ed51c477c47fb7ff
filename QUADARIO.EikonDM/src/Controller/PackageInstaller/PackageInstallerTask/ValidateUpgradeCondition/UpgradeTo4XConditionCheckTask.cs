/*
 * Blocks a per-machine upgrade when other installs or the caller's rights conflict with it. Run
 * performs four checks in a fixed order, and the first one that fails throws
 * NotMatchInstallationTypeException. The checks are: the current product is a 4X per-user install;
 * any per-user install below version 4 exists; any other per-user install exists; the user is not
 * an administrator while the run came from neither the service nor check-update. The two location
 * checks pass a pipe-separated list of folders and versions, built by GetLocationString from each
 * install's xml file, in the exception's locations field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Xml;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ValidateUpgradeCondition
{
    internal class UpgradeTo4XConditionCheckTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (var blocLog = new BlocLog("UpgradeFrom4XConditionCheckTask.Run"))
            {
                var productManager = ObjectProvider.GetInstance<IProductManager>();
                var logger = ObjectProvider.GetInstance<ILogger>();
                var messagesManager = ObjectProvider.GetInstance<IMessagesManager>();

                var currentProduct = productManager.GetCurrentProduct();

                // Both conditions must hold, and the install type is compared case-sensitively
                // with "USER".
                if (currentProduct is Product4X && currentProduct.ProductInfo.InstallType == "USER")
                {
                    logger.Error("Mismatch installation type for upgrading Eikon. Per-user installtion of this user is detected and cannot be upgraded in per-machine context.");
                    logger.Error("{0}", messagesManager.GetMessage("CHECK_ALREADY_INSTALLED_PER_USER_MSG"));
                    throw new NotMatchInstallationTypeException("Mismatch installation type for upgrading Eikon. Other per-user installtions are detected.")
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.DetectedPerUserInstallation,
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Others)"
                    };
                }

                var locationsBelowEikon4 = productManager.GetBelowEikon4PerUserInstallLocation(false);
                // A list that is already an IList is reused as is; otherwise the sequence is
                // materialized once, so Any and the later loop do not enumerate it twice.
                var below4XLocationList = (locationsBelowEikon4 as IList<string> ?? locationsBelowEikon4.ToList());
                if (below4XLocationList.Any())
                {
                    // Passing "3X" makes ReadOtherPerUserVersion read MSIProductVersion instead of
                    // CurrentVersion for these older installs.
                    var below4XLocationsString = GetLocationString(below4XLocationList, "3X");
                    logger.Error("Mismatch installation type for upgrading Eikon. Other per-user installtions are detected.");
                    logger.Error("{0}", messagesManager.GetMessage("CHECK_ALREADY_INSTALLED_PER_USERS_MSG"));
                    // Unlike the other failures, this exception sets no blocked-by state and no
                    // ops-console step or status, and it marks data collection as not needed.
                    throw new NotMatchInstallationTypeException("Mismatch installation type for upgrading Eikon. Other per-user installtions are detected.")
                    {
                        locations = below4XLocationsString,
                        CollectDataIsNeeded = false
                    };
                }

                var locations = productManager.GetPerUserInstallLocation(false);
                var locationList = (locations as IList<string> ?? locations.ToList());
                if (locationList.Any())
                {
                    var locationsString = GetLocationString(locationList);
                    logger.Error("Mismatch installation type for upgrading Eikon. Other per-user installtions are detected.");
                    logger.Error("{0}", messagesManager.GetMessage("CHECK_ALREADY_INSTALLED_PER_USERS_MSG"));
                    throw new NotMatchInstallationTypeException("Mismatch installation type for upgrading Eikon. Other per-user installtions are detected.")
                    {
                        locations = locationsString,
                        CollectDataBlockedByState = UpgradeBlockedByState.DetectedPerUserInstallation,
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Others)"
                    };
                }

                //per-machine install verification
                var configuration = ObjectProvider.GetInstance<IParameters>();
                var sytemTool = ObjectProvider.GetInstance<ISystemTool>();

                var calledByCheckUpdate = configuration.GetValue("_calledByCheckUpdate");
                var runByService = configuration.GetValue("_runByService");


                // The admin check is skipped when either the run-by-service or the check-update
                // value maps to "true". The exception is thrown only when the user is not an
                // administrator and both values map to "false".
                if (sytemTool.IsAdministrator()==false   
                    && runByService.GetNotLocalizedBooleanValue("false", "true") == "false"
                    && calledByCheckUpdate.GetNotLocalizedBooleanValue("false", "true") == "false")
                {

                    logger.Error(messagesManager.GetMessage("CHECK_CONFIG_NOT_ADMIN_MSG"));
                    logger.Error(messagesManager.GetMessage("CHECK_ALREADY_INSTALLED_FOR_ALL_DETAILS_MSG", currentProduct.EikonXml.MsiProductVersion));

                    throw new NotMatchInstallationTypeException("Mismatch installation type for upgrading Eikon. Other per-user installtions are detected.")
                    {
                        locations = string.Empty,
                        CollectDataBlockedByState = UpgradeBlockedByState.UserIsNotAdmin,
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Insufficient Privileges)"
                    };

                }

                // ReSharper disable once RedundantJumpStatement
                return Passed;
            }
        }

        /// <summary>
        /// Builds one "directory, (vversion)" entry per xml file path and joins the entries with
        /// "|". For example, files dirA\f.xml at version 3.1 and dirB\g.xml at version 3.2 give
        /// "dirA, (v3.1)|dirB, (v3.2)". An empty list gives an empty string, and an unreadable
        /// version still yields an entry ending in ", (v)".
        /// </summary>
        private string GetLocationString(IList<string> below3XLocationList, string majorVersion = "")
        {
            var below3XLocationsString = string.Empty;
            var pathTool = ObjectProvider.GetInstance<IPath>();
            //one machine can have more than one eikon beneth it.
            foreach (var xmlFilePath in below3XLocationList)
            {
                var directoryName = pathTool.GetDirectoryName(xmlFilePath);

                var below3XEikonVersionString = ReadOtherPerUserVersion(xmlFilePath, majorVersion);
                below3XEikonVersionString = ", (v" + below3XEikonVersionString + ")";
                below3XLocationsString += "|" + directoryName + below3XEikonVersionString;
            }
            // Each entry is prefixed with "|", so trimming the start removes the leading separator
            // of the first entry.
            if (!string.IsNullOrWhiteSpace(below3XLocationsString))
                below3XLocationsString = below3XLocationsString.TrimStart('|');
            return below3XLocationsString;
        }

        /// <summary>
        /// Returns an empty string for a blank path, a missing file or an xml file that cannot be
        /// loaded. Otherwise it returns the text found at //MSIProductVersion when majorVersion is
        /// "3X" in any letter case, and at //CurrentVersion otherwise, searched anywhere in the
        /// document.
        /// </summary>
        private string ReadOtherPerUserVersion(string xmlFile, string majorVersion="")
        {
            using (var blocLog = new BlocLog("UpgradeTo4XConditionCheckTask.ReadOtherPerUserVersion(" + xmlFile + "," + majorVersion +")"))
            {
                var logger = ObjectProvider.GetInstance<ILogger>();
                if (string.IsNullOrWhiteSpace(xmlFile))
                {
                    logger.Trace("[{0}] is empty.", xmlFile);
                    return string.Empty;
                }
                IFile fileTool = ObjectProvider.GetInstance<IFile>();
                if (!fileTool.Exists(xmlFile))
                {
                    logger.Trace("[{0}] does not exist.", xmlFile);
                    return "";
                }

                IXmlDocument xmlDocument = ObjectProvider.GetInstance<IXmlDocument>().Create().LoadFromPath(xmlFile);
                if (xmlDocument != null)
                {
                    return xmlDocument.GetNodeChildText(majorVersion.Equals("3X", StringComparison.OrdinalIgnoreCase)?"//MSIProductVersion" : "//CurrentVersion", "");
                }
                logger.Trace("Cannot load xml document from [{0}]", xmlFile);
                return string.Empty;
            }
        }
    }
}
