/*
 * Uninstalls add-ons of an older installation, found through PreEikon4Config, while it is being
 * upgraded. Each Add-on*.xml in the install folder's Updates subfolder gives a name, a version and
 * an MSI product code. Each product that is still installed is removed through the MSI utilities,
 * with progress and errors sent to the UI object. The logger, file, XML and MSI utilities are
 * taken from IEikonDM in the constructor. The UI object is stored on each call. The first failed
 * MSI uninstall stops the loop and its error code is returned.
 */
using QUADARIO.EikonDM.Utilities;
using QUADARIO.EikonDM.UI;
using System.Reflection;
using QUADARIO.EikonDM.Log;
using System.Xml;
using System;

namespace QUADARIO.EikonDM.AddOn
{
    // Provide addon related functionality for upgrade of Eikon 3.x
    public class Eikon3xAddonManager
    {
        private ILogger logger = null;
        private IEikonDM theEikonDM = null;
        private IFileUtilities fileUtilities = null;
        private IXmlUtilities xmlUtilities = null;
        private IMSIUtilities msiUtilities = null;
        /// <summary>
        /// Not set by the constructor; UninstallAddons assigns it each time it runs.
        /// </summary>
        private IUIObject theUIObject = null;
        // Constructor
        public Eikon3xAddonManager(IEikonDM theEikonDM)
        {
            this.logger = theEikonDM.logger;
            this.theEikonDM = theEikonDM;
            this.fileUtilities = theEikonDM.fileUtilities;
            this.xmlUtilities = theEikonDM.xmlUtilities;
            this.msiUtilities = theEikonDM.msiUtilities;
        }

        // Uninstall Addons
        public int UninstallAddons(IUIObject theUIObject)
        {
            // The log block name is built by reflection from the type name and the current method
            // name.
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name)) // "UninstallAddons"
            {
                try
                {
                    this.theUIObject = theUIObject;
                    string updateFolder = fileUtilities.Combine(theEikonDM.PreEikon4Config.InstallFolder, "Updates");
                    int iRet = 0;
                    // If there is no Updates folder, nothing is shown to the user and 0 is
                    // returned.
                    if (fileUtilities.FolderExists(updateFolder))
                    {
                        string[] addonXmlPaths = null;
                        string addonXmlFile = string.Empty;

                        // Find all addon uninstallation files : Add-on*.xml
                        addonXmlPaths = fileUtilities.SearchFileByPattern(updateFolder, "Add-on*.xml", false);

                        // The count is cast to uint so that it matches the loop index type.
                        uint addOnXmlPathCount = (uint)(addonXmlPaths.Length);
                        if (addOnXmlPathCount > 0)
                        {
                            theUIObject.SetProgressText(theEikonDM.GetMessage("UninstallingAddonProgress_MSG"), true);
                            // Use addon uninstallation files to uninstall corresponding addon
                            for (uint i = 0; i < addOnXmlPathCount; i++)
                            {
                                addonXmlFile = addonXmlPaths[i];
                                if (fileUtilities.FileExists(addonXmlFile))
                                {
                                    logger.Information("Uninstall Add-on using : {0}", addonXmlFile);
                                    XmlDocument xml_dom_doc = new XmlDocument();
                                    int ret = -1;
                                    // A file that does not load (non-zero return) is skipped
                                    // without a message.
                                    ret = xmlUtilities.loadDocumentFromUrl(ref xml_dom_doc, addonXmlFile);
                                    if (ret == 0)
                                    {
                                        string stringProductCode = string.Empty;
                                        string addonProductName = string.Empty;
                                        string addonProductVersion = string.Empty;

                                        // The absolute XPath paths assume an Item root element
                                        // with Name, Version and MSIProductCode children.
                                        XmlNode nodeChild = xml_dom_doc.DocumentElement.SelectSingleNode("/Item/Name");
                                        addonProductName = xmlUtilities.GetNodeChildText(nodeChild, "/Item/Name", "");

                                        nodeChild = xml_dom_doc.DocumentElement.SelectSingleNode("/Item/Version");
                                        addonProductVersion = xmlUtilities.GetNodeChildText(nodeChild, "/Item/Version", "");

                                        nodeChild = xml_dom_doc.DocumentElement.SelectSingleNode("/Item/MSIProductCode");
                                        stringProductCode = xmlUtilities.GetNodeChildText(nodeChild, "/Item/MSIProductCode", "");

                                        // XML files without a product code are skipped, because
                                        // there is nothing to pass to the MSI uninstall.
                                        if (!string.IsNullOrEmpty(stringProductCode))
                                        {
                                            // Save Addon Messages
                                            theUIObject.SetData("ADDON_PRODUCTNAME", addonProductName);
                                            // Name and version are stored on the UI object under
                                            // ADDON_* keys and also formatted into the progress
                                            // text.
                                            theUIObject.SetData("ADDON_PRODUCTVERSION", addonProductVersion);
                                            theUIObject.SetProgressText(theEikonDM.GetMessage1("UninstallAddon_MSG", new string[] { addonProductName, addonProductVersion }), true);
                                            logger.Trace("{0} : {1}", theEikonDM.GetMessage1("UninstallAddon_MSG", new string[] { addonProductName, addonProductVersion }), stringProductCode);
                                            // Products the MSI utilities do not report as
                                            // installed get an information message instead, and
                                            // the loop goes on.
                                            if (msiUtilities.ProductIsInstalled(stringProductCode))
                                            {
                                                string logFilename = string.Empty;
                                                string productName = string.Empty;
                                                try
                                                {
                                                    productName = msiUtilities.GetMsiProductInfo(stringProductCode, "ProductName");
                                                    if (productName != null)
                                                    {
                                                        // Spaces in the MSI ProductName become underscores,
                                                        // so the product name used for the log file name has
                                                        // no spaces.
                                                        productName = productName.Replace(" ", "_");
                                                    }
                                                    else
                                                    {
                                                        // "Add-on" is the fallback name when the MSI returns
                                                        // no ProductName or the lookup throws.
                                                        productName = "Add-on";
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    logger.Trace("Cannot get ProductName for this add-on [{0}]. MSI will set log file name by using Eikon instead.", e.Message);
                                                    productName = "Add-on";
                                                }

                                                // The default uninstall log file name is built from
                                                // the product name, then placed under the expanded
                                                // log folder.
                                                logFilename = msiUtilities.GetDefaultMsiLogFilename(productName, MSIUtilities.MSIAction.Uninstall);
                                                bool bMsiExecDidNotFail = false;

                                                logFilename = fileUtilities.Combine(theEikonDM.LogFolderExpand, logFilename);
                                                // The MSI property UPGRADINGPRODUCTCODE=1 is passed
                                                // along with the uninstall.
                                                bMsiExecDidNotFail = msiUtilities.msiUninstallProduct(stringProductCode, logFilename, "UPGRADINGPRODUCTCODE=1");
                                                if (bMsiExecDidNotFail == false)   // ERROR_UNINSTALL_ADDONS
                                                {
                                                    iRet = (int)UpdateDialogReturnCode.ERROR_UNINSTALL_ADDONS;
                                                    // The progress level is raised before and lowered
                                                    // after the error, so the message shows one level
                                                    // deeper.
                                                    theUIObject.IncreaseProgressLevel();
                                                    theUIObject.Error(theEikonDM.GetMessage("FAILED_UNINSTALLADDON_MSG"));
                                                    theUIObject.DecreaseProgressLevel();
                                                    logger.Error(theEikonDM.GetMessage("FAILED_UNINSTALLADDON_MSG"));
                                                    // Any later Add-on XML files are left unprocessed
                                                    // once one uninstall fails.
                                                    return iRet;
                                                }
                                            }
                                            else
                                            {
                                                theUIObject.Information(theEikonDM.GetMessage1("Addon_IsNotInstall_MSG", new string[] { addonProductName, addonProductVersion }));
                                                logger.Trace(theEikonDM.GetMessage1("Addon_IsNotInstall_MSG", new string[] { addonProductName, addonProductVersion }));
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        else
                        {
                            theUIObject.Information(theEikonDM.GetMessage("AddonXmlNotExist_MSG"));
                            logger.Trace("Add-on xml file does not exist. No add-on to be uninstalled.");
                        }
                    }
                    // Still 0 when every product was removed, already absent, or skipped.
                    return iRet;
                }
                catch (Exception e)
                {
                    logger.Error(e.Message);
                    // Exceptions give -2, which callers can tell apart from
                    // ERROR_UNINSTALL_ADDONS.
                    return -2;
                }
            }
        }
    }
}
