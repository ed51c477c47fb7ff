/*
 * Part of the InstallWorkflow class: it holds the workflow's package, path and mode fields, the
 * constructors that fill them, and a reader for the target package version. Each public
 * constructor copies the logger and the XML, file, MSI, registry and system utilities from the
 * supplied IEikonDM, so later steps use the same services as their host. Each one also sets
 * isEikonDMRunFromMSI from the _calledByMSI parameter. GetTargetVersion depends on path, so it
 * only gives a value when the workflow was built with a task file path.
 */
namespace QUADARIO.EikonDM.Installation
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Media;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.ServiceProcess;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;
    using System.Xml;
    using System.Xml.XPath;

    using QUADARIO.EikonDM.AddOn;
    using QUADARIO.EikonDM.Data;
    using QUADARIO.EikonDM.Data.Xml;
    using QUADARIO.EikonDM.Log;
    using QUADARIO.EikonDM.UI;
    using QUADARIO.EikonDM.Utilities;

    using AppLibAgentClient;


    using Timer = System.Timers.Timer;
    using WPF = System.Windows;

    internal partial class InstallWorkflow
    {
        /// <summary>
        /// FULL_PACKAGE_STR and DIFF_PACKAGE_STR match the two values listed in the note on
        /// packagebinarytype.
        /// </summary>
        private const string FULL_PACKAGE_STR = "full";

        private const string DIFF_PACKAGE_STR = "diff";

        private const string ADDON_PACKAGETYPE_STR = "addon";

        private const string PRODUCT_PACKAGETYPE_STR = "product";

        private const string ComponentName_Product = "Product";

        /// <summary>
        /// Only the constructor that takes an IUIObject assigns this field, so with the other
        /// constructors it stays null.
        /// </summary>
        private QUADARIO.EikonDM.UI.IUIObject theUIObject = null;

        private QUADARIO.EikonDM.Log.ILogger logger = null;

        private IEikonDM theEikonDM;

        private QUADARIO.EikonDM.Utilities.IXmlUtilities xmlUtilities = null;

        private QUADARIO.EikonDM.Utilities.IFileUtilities fileUtilities = null;

        private QUADARIO.EikonDM.Utilities.ISystemUtilities systemUtilities = null;

        private QUADARIO.EikonDM.Utilities.IMSIUtilities msiUtilities = null;

        private QUADARIO.EikonDM.Utilities.IRegUtilities regUtilities = null;

        /// <summary>
        /// Only the first two public constructors create this manager; the private constructor and
        /// the IUIObject constructor leave it null.
        /// </summary>
        private QUADARIO.EikonDM.AddOn.Eikon3xAddonManager addonManager3x = null;

        /// <summary>
        /// Copied unchanged from the constructor argument.
        /// </summary>
        private bool synchronize = false;

        public bool toSwitchLater = false;

        /// <summary>
        /// Path of the install task XML file that GetTargetVersion loads; pathRoot holds the
        /// directory of this path.
        /// </summary>
        private string path = string.Empty;

        private string eikFileName = string.Empty;

        /// <summary>
        /// full/diff
        /// </summary>
        private string packagebinarytype = string.Empty;

        private string baseVersion = string.Empty;

        private string packagename = string.Empty;

        private string packageversion = string.Empty;

        private string pendingWorkflowFile = string.Empty;

        private string overrideEikonFile = string.Empty;

        /// <summary>
        /// Filled only by the constructors that take a path; otherwise it stays an empty string.
        /// </summary>
        private string pathRoot = string.Empty;

        private string packageType = string.Empty;

        private string packageStringID = string.Empty;

        private string packageEikonMinVersion = string.Empty;

        private int subStep = 0;

        private int totalSubSteps = 0;

        private string packageExcelTarget = string.Empty;

        private bool isProductToInstall = false;

        /// <summary>
        /// Indicate that this is a rollback install workflow, not a normal one.
        /// </summary>
        public bool isRollback = false;

        /// <summary>
        ///  Dictionary containing all the version that must be updated after a rollback. <br></br>
        ///  Key = component type (eg : product/driver/...)  <br></br>
        ///  Value = component version  <br></br>
        /// </summary>
        private Dictionary<string, string> versionToDelete = new Dictionary<string, string>();

        private string listOfProcesses = string.Empty;

        /// <summary>
        /// Becomes true only when the _calledByMSI parameter equals exactly "1"; any other value
        /// leaves it false.
        /// </summary>
        private bool isEikonDMRunFromMSI = false;

        private string _targetVersion = string.Empty;

        /// <summary>
        /// Assigns nothing, so every field keeps its initializer: strings are empty, references are
        /// null and flags are false.
        /// </summary>
        private InstallWorkflow()
        {
        }

        /// <summary>
        /// Returns the PackageVersion attribute of the first install element found anywhere in the
        /// document at path.
        /// </summary>
        public string GetTargetVersion()
        {
            // A missing file is logged and returns an empty string instead of throwing, so callers
            // must read an empty result as no known version.
            if (!this.fileUtilities.FileExists(this.path))
            {
                this.logger.Error("The {0} does not exist.", this.path);
                return string.Empty;
            }

            XmlDocument installTask = new XmlDocument();
            // The document is passed by ref, so the utility may fill it or replace it with another
            // instance.
            this.xmlUtilities.loadDocumentFromUrl(ref installTask, this.path);

            XmlNodeList commands = installTask.DocumentElement.SelectSingleNode("//install").ChildNodes;

            // An absent attribute also gives the empty-string default, the same result as a
            // missing file; for example, an install element with PackageVersion set returns that
            // attribute's text unchanged.
            return this.xmlUtilities.GetNodeAttribute(installTask.DocumentElement.SelectSingleNode("//install"), "PackageVersion", string.Empty);
        }

        /// <summary>
        /// Builds a workflow with no task file: path and pathRoot stay empty, and no UI object is
        /// attached.
        /// </summary>
        public InstallWorkflow(IEikonDM theEikonDM, bool synchronize, string eikFileName = "")
        {
            this.theEikonDM = theEikonDM;
            this.logger = theEikonDM.logger;
            this.xmlUtilities = theEikonDM.xmlUtilities;
            this.fileUtilities = theEikonDM.fileUtilities;
            this.msiUtilities = theEikonDM.msiUtilities;
            this.regUtilities = theEikonDM.regUtilities;
            this.synchronize = synchronize;
            this.eikFileName = eikFileName;
            this.systemUtilities = theEikonDM.systemUtilities;
            this.addonManager3x = new Eikon3xAddonManager(this.theEikonDM);
            if (theEikonDM.parameters.GetValue("_calledByMSI") == "1")
            {
                this.isEikonDMRunFromMSI = true;
            }
        }

        public InstallWorkflow(IEikonDM theEikonDM, string path, bool synchronize, string eikFileName = "")
        {
            this.theEikonDM = theEikonDM;
            this.logger = theEikonDM.logger;
            this.xmlUtilities = theEikonDM.xmlUtilities;
            this.fileUtilities = theEikonDM.fileUtilities;
            this.msiUtilities = theEikonDM.msiUtilities;
            this.regUtilities = theEikonDM.regUtilities;
            this.synchronize = synchronize;
            this.path = path;
            // pathRoot is worked out once here from path, so changing path later does not update
            // it.
            this.pathRoot = this.fileUtilities.GetDirectoryName(path);
            this.eikFileName = eikFileName;
            this.systemUtilities = theEikonDM.systemUtilities;
            this.addonManager3x = new Eikon3xAddonManager(this.theEikonDM);
            if (theEikonDM.parameters.GetValue("_calledByMSI") == "1")
            {
                this.isEikonDMRunFromMSI = true;
            }
        }

        /// <summary>
        /// Sets up the same fields as the path constructor and also stores the UI object, but it
        /// does not create an Eikon3xAddonManager.
        /// </summary>
        public InstallWorkflow(IEikonDM theEikonDM, IUIObject theUIObject, string path, bool synchronize, string eikFileName = "")
        {
            this.theEikonDM = theEikonDM;
            this.logger = theEikonDM.logger;
            this.xmlUtilities = theEikonDM.xmlUtilities;
            this.fileUtilities = theEikonDM.fileUtilities;
            this.msiUtilities = theEikonDM.msiUtilities;
            this.regUtilities = theEikonDM.regUtilities;
            this.synchronize = synchronize;
            this.path = path;
            this.pathRoot = this.fileUtilities.GetDirectoryName(path);
            this.eikFileName = eikFileName;
            this.systemUtilities = theEikonDM.systemUtilities;
            this.theUIObject = theUIObject;
            if (theEikonDM.parameters.GetValue("_calledByMSI") == "1")
            {
                this.isEikonDMRunFromMSI = true;
            }
        }
    }
}
