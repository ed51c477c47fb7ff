/*
 * Reads a product description XML file into read-only properties that describe an earlier
 * installation: names, MSI code and version, folders, install type, add-ons and feature flags. The
 * constructor looks for a file matching TRD_*.xml in a fixed subfolder of the machine-wide
 * application data folder, then in the same subfolder of the local application data folder, and
 * passes the first match to InitializeFromFile. If no file is found or it fails to load, every
 * string stays empty, both lists stay empty and the flags stay false. Most properties return the
 * loaded fields, while the Expand properties, IsServiceInstalled and IsRollback compute or hold
 * values that do not come from the file.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Utilities;
using System.ServiceProcess;

namespace QUADARIO.EikonDM.Configuration
{
    /// <summary>
    /// Instances are filled by the constructor, and InitializeFromFile can also be called directly
    /// to load a given file into the same instance.
    /// </summary>
    public class PreEikon4Configuration : IPreEikon4Configuration
    {
        /// <summary>
        ///  Attributes.
        /// </summary>
        #region Attributes

        private bool _IsProductInstalled;
        /// <summary>
        /// Set from a Feature element whose Name is UpdateService in any letter case; stays false
        /// when no such element exists.
        /// </summary>
        private bool featureUpdateService;
        /// <summary>
        /// Set from a Feature element whose Name is PublicApi in any letter case; stays false when
        /// no such element exists.
        /// </summary>
        private bool featurePublicApi;
        /// <summary>
        /// Never read from the file; only the IsRollback setter changes it.
        /// </summary>
        private bool _IsRollback;

        /// <summary>
        /// Loads the file at pathToTRDXML and copies each known child element of the document root
        /// into its field, using an empty string for any element that is missing. Nothing changes
        /// when the file does not exist or loadDocumentFromUrl returns null. Add-on entries are
        /// appended to the two lists without clearing them first, so loading a second file into the
        /// same instance keeps the entries of the first.
        /// </summary>
        public void InitializeFromFile(string pathToTRDXML)
        {
            if (QUADARIO.EikonDM.Utilities.FileUtilities.FileExists(pathToTRDXML))
            {
                XmlDocument xml = QUADARIO.EikonDM.Utilities.XmlUtilities.loadDocumentFromUrl(pathToTRDXML);
                if (xml != null)
                {
                    // The path is stored only after the document has loaded, so PathToTRDXML stays
                    // empty when loading fails.
                    _PathToTRDXML = pathToTRDXML;
                    _Name = QUADARIO.EikonDM.Utilities.XmlUtilities.GetNodeChildText(xml.DocumentElement, "Name", string.Empty);
                    _ProductID = QUADARIO.EikonDM.Utilities.XmlUtilities.GetNodeChildText(xml.DocumentElement, "ProductID", string.Empty);
                    _FriendlyVersionName = QUADARIO.EikonDM.Utilities.XmlUtilities.GetNodeChildText(xml.DocumentElement, "FriendlyVersionName", string.Empty);
                    _MSIProductCode = QUADARIO.EikonDM.Utilities.XmlUtilities.GetNodeChildText(xml.DocumentElement, "MSIProductCode", string.Empty);
                    _MSIProductVersion = QUADARIO.EikonDM.Utilities.XmlUtilities.GetNodeChildText(xml.DocumentElement, "MSIProductVersion", string.Empty);
                    _InstallID = QUADARIO.EikonDM.Utilities.XmlUtilities.GetNodeChildText(xml.DocumentElement, "InstallID", string.Empty);
                    _FolderName = QUADARIO.EikonDM.Utilities.XmlUtilities.GetNodeChildText(xml.DocumentElement, "FolderName", string.Empty);
                    _InstallFolder = QUADARIO.EikonDM.Utilities.XmlUtilities.GetNodeChildText(xml.DocumentElement, "InstallFolder", string.Empty);
                    _ConfigFolder = QUADARIO.EikonDM.Utilities.XmlUtilities.GetNodeChildText(xml.DocumentElement, "ConfigFolder", string.Empty);
                    _ConfigMachineFolder = QUADARIO.EikonDM.Utilities.XmlUtilities.GetNodeChildText(xml.DocumentElement, "ConfigMachineFolder", string.Empty);
                    _SetupCacheFolder = QUADARIO.EikonDM.Utilities.XmlUtilities.GetNodeChildText(xml.DocumentElement, "SetupCacheFolder", string.Empty);
                    _LogFolder = QUADARIO.EikonDM.Utilities.XmlUtilities.GetNodeChildText(xml.DocumentElement, "LogFolder", string.Empty);
                    _InstallType = QUADARIO.EikonDM.Utilities.XmlUtilities.GetNodeChildText(xml.DocumentElement, "InstallType", string.Empty);
                    _ExcelTarget = QUADARIO.EikonDM.Utilities.XmlUtilities.GetNodeChildText(xml.DocumentElement, "ExcelTarget", string.Empty);
                    // Reads the nested path Version/Desktop rather than a direct child of the
                    // root.
                    _VersionDesktop = QUADARIO.EikonDM.Utilities.XmlUtilities.GetNodeChildText(xml.DocumentElement, "Version/Desktop", string.Empty);
                    // The LocalCacheFolder property is filled from the AppTempFolder element.
                    _LocalCacheFolder = QUADARIO.EikonDM.Utilities.XmlUtilities.GetNodeChildText(xml.DocumentElement, "AppTempFolder", string.Empty);
                    // The MSI lookup runs only when a product code is present; otherwise
                    // IsProductInstalled keeps its earlier value, which is false on a fresh
                    // instance.
                    if (string.IsNullOrWhiteSpace(_MSIProductCode) == false)
                                                {
                                                    _IsProductInstalled = MSIUtilities.ProductIsInstalled(_MSIProductCode);
                                                }
                    // Derives the major version label from the first dot-separated part of the MSI
                    // version: for "9.3.1" the first part is 9, 9 - 5 = 4, and the label becomes
                    // "4.0". When the version is blank the label stays empty.
                    if (string.IsNullOrWhiteSpace(_MSIProductVersion) == false)
                    {
                        try
                        {
                            string[] _array = _MSIProductVersion.Split('.');
                            if (_array.Length > 0)
                            {
                                _eikonMajorVersionFriendlyName = (Convert.ToInt32(_array[0]) - 5).ToString() + ".0";
                            }
                        }
                        catch (Exception ex)
                        {
                            // A first part that is not a whole number, as in "abc.1" or ".1",
                            // makes Convert.ToInt32 throw a FormatException, and the label then
                            // falls back to FriendlyVersionName.
                            Logger.Instance.Trace(ex.Message);
                            _eikonMajorVersionFriendlyName = _FriendlyVersionName;
                        }
                    }
                    // add addon
                    XmlNodeList NodeAddon = QUADARIO.EikonDM.Utilities.XmlUtilities.GetChildElement(xml.DocumentElement, "//Version/Add-ons/Add-on");
                    // For each Add-on element under Version/Add-ons, the full text goes into
                    // PreEikon4AddonDatabase and the text without its version part goes into
                    // PreEikon4AddonDatabaseNoVersion, so both lists grow together and entries at
                    // the same index belong to the same add-on.
                    for (int i = 0; i < NodeAddon.Count; i++)
                    {
                        _PreEikon4AddonDatabase.Add(NodeAddon[i].InnerText);
                        Logger.Instance.Trace("adding to PreEikon4AddonDatabase {0}", NodeAddon[i].InnerText);
                        // Both start empty for each add-on and are passed by ref so that
                        // SeparateStringID can fill them.
                        string _addonNoVersion = "";
                        string _version = "";
                        EikonDM.Instance.SeparateStringID(NodeAddon[i].InnerText, ref _addonNoVersion, ref _version);
                        _PreEikon4AddonDatabaseNoVersion.Add(_addonNoVersion);
                    }

                    // Add Features
                    XmlNodeList NodesFeatures = xml.SelectNodes("//Features/Feature");
                    // The "//" path matches Feature elements under any Features element anywhere
                    // in the document, not only under the root.
                    for (int i = 0; i < NodesFeatures.Count; i++)
                    {
                        // A feature without a Name gets "<undefined>" and so matches no case; a
                        // feature without a Value is treated as "false".
                        string _featureName = XmlUtilities.GetNodeChildText(NodesFeatures[i], "Name", "<undefined>");
                        string _featureValues = XmlUtilities.GetNodeChildText(NodesFeatures[i], "Value", "false");

                        // Upper-casing makes the match case-insensitive, so "PublicApi" and
                        // "PUBLICAPI" set the same flag; when a name appears more than once, the
                        // last element wins.
                        _featureName = _featureName.ToUpperInvariant();
                        switch (_featureName)
                        {
                            case "UPDATESERVICE":
                                featureUpdateService = QUADARIO.EikonDM.Utilities.StringUtilities.ConvertToBoolean(_featureValues);
                                break;
                            case "PUBLICAPI":
                                featurePublicApi = QUADARIO.EikonDM.Utilities.StringUtilities.ConvertToBoolean(_featureValues);
                                break;
                            // Any other feature name is ignored.
                            default:
                                break;
                        }
                    }
                }

            }
        }
        #endregion Attributes

        #region private Attributes
        /// <summary>
        /// Every string field starts empty, so the properties return an empty string when no file
        /// was loaded.
        /// </summary>
        private string _Name = String.Empty;
        private string _ProductID = String.Empty;
        private string _FriendlyVersionName = String.Empty;
        private string _MSIProductCode = String.Empty;
        private string _MSIProductVersion = String.Empty;
        private string _InstallID = String.Empty;
        private string _FolderName = String.Empty;
        private string _InstallFolder = String.Empty;
        private string _ConfigFolder = String.Empty;
        private string _ConfigMachineFolder = String.Empty;
        private string _SetupCacheFolder = String.Empty;
        private string _LogFolder = String.Empty;
        /// <summary>
        /// Holds only the last result of LogFolderExpand and is overwritten on every read of that
        /// property.
        /// </summary>
        private string _LogFolderExpand = String.Empty;
        private string _InstallType = String.Empty;
        private string _ExcelTarget = String.Empty;
        private string _PathToTRDXML = String.Empty;
        private string _VersionDesktop = String.Empty;
        private string _LocalCacheFolder = String.Empty;
        /// <summary>
        /// Holds only the last result of LocalCacheFolderExpand and is overwritten on every read of
        /// that property.
        /// </summary>
        private string _LocalCacheFolderExpand = String.Empty;
        /// <summary>
        /// Set from the MSI version inside InitializeFromFile; stays empty when no version was
        /// read.
        /// </summary>
        private string _eikonMajorVersionFriendlyName = string.Empty;

        /// <summary>
        /// Both lists are returned directly by their properties, so a caller that changes a
        /// returned list changes this instance's state.
        /// </summary>
        private List<string> _PreEikon4AddonDatabase = new List<string>();
        private List<string> _PreEikon4AddonDatabaseNoVersion = new List<string>();
        #endregion private Attributes  

        /// <summary>
        /// Constructor
        /// </summary>
        public PreEikon4Configuration()
        {
            string TRDFile = string.Empty;
            // Searches the machine-wide application data folder first; the user's local
            // application data folder is searched only when nothing matched there.
            string[] fileList = QUADARIO.EikonDM.Utilities.FileUtilities.SearchFileByPattern(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Minerex Calleria"), @"TRD_*.xml", false);
            if (fileList.Length == 0)
            {
                fileList = QUADARIO.EikonDM.Utilities.FileUtilities.SearchFileByPattern(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria"), @"TRD_*.xml", false);
            }
            // When several files match, only the first entry of the returned array is loaded.
            if (fileList.Length > 0)
                TRDFile = fileList[0];
            if (!(String.IsNullOrWhiteSpace(TRDFile)) && QUADARIO.EikonDM.Utilities.FileUtilities.FileExists(TRDFile))
            {
                InitializeFromFile(TRDFile);
            }
        }

        #region public Properties

        /// <summary>
        /// The raw MSI version string as read from the file, before it is converted to the major
        /// version label.
        /// </summary>
        public string MSIProductVersion
        {
            get { return _MSIProductVersion; }
        }
        /// <summary>
        /// FolderName
        /// </summary>
        public string FolderName
        {
            get
            {
                return _FolderName;
            }
        }

        /// <summary>
        /// InstallFolder
        /// </summary>
        public string InstallFolder
        {
            get
            {
                return _InstallFolder;
            }
        }

        /// <summary>
        /// ConfigFolder
        /// </summary>
        public string ConfigFolder
        {
            get
            {
                return _ConfigFolder;
            }
        }

        /// <summary>
        ///  ConfigMachineFolder
        /// </summary>
        public string ConfigMachineFolder
        {
            get
            {
                return _ConfigMachineFolder;
            }
        }

        /// <summary>
        /// SetupCacheFolder
        /// </summary>
        public string SetupCacheFolder
        {
            get
            {
                return _SetupCacheFolder;
            }
        }

        /// <summary>
        /// LogFolder
        /// </summary>
        public string LogFolder
        {
            get
            {
                return _LogFolder;
            }
        }

        /// <summary>
        /// Copies LogFolder and runs it through Parameters.Instance.Expand on every read, so
        /// expansion is redone each time rather than cached; the unexpanded value stays available
        /// through LogFolder.
        /// </summary>
        public string LogFolderExpand
        {
            get
            {
                _LogFolderExpand = LogFolder;
                Parameters.Instance.Expand(ref _LogFolderExpand);
                return _LogFolderExpand;
            }
        }
        public string LocalCacheFolder
        {
            get
            {
                return _LocalCacheFolder;
            }
        }
        /// <summary>
        /// Same pattern as LogFolderExpand, applied to the folder read from the AppTempFolder
        /// element.
        /// </summary>
        public string LocalCacheFolderExpand
        {
            get
            {
                _LocalCacheFolderExpand = LocalCacheFolder;
                Parameters.Instance.Expand(ref _LocalCacheFolderExpand);
                return _LocalCacheFolderExpand;
            }
        }

        public string InstallType
        {
            get
            {
                return _InstallType;
            }
        }

        public string ExcelTarget
        {
            get
            {
                return _ExcelTarget;
            }
        }
        public string MSIProductCode
        {
            get
            {
                return _MSIProductCode;
            }
        }
        public string Name
        {
            get
            {
                return _Name;
            }
        }
        public string ProductID
        {
            get
            {
                return _ProductID;
            }
        }
        public string FriendlyVersionName
        {
            get
            {
                return _FriendlyVersionName;
            }
        }
        public string InstallID
        {
            get
            {
                return _InstallID;
            }
        }
        /// <summary>
        /// Result of the MSI lookup made while loading; it is not refreshed afterwards.
        /// </summary>
        public bool IsProductInstalled
        {
            get
            {
                return _IsProductInstalled;
            }
        }
        /// <summary>
        /// Empty until a file has loaded successfully.
        /// </summary>
        public string PathToTRDXML
        {
            get
            {
                return _PathToTRDXML;
            }
        }
        #endregion public Properties
        public List<string> PreEikon4AddonDatabase
        {
            get
            {
                return _PreEikon4AddonDatabase;
            }
        }

        /// <summary>
        /// The only settable property; the file never sets it, so it is false until a caller
        /// assigns it.
        /// </summary>
        public bool IsRollback
        {
            get
            {
                return _IsRollback;
            }
            set
            {
                _IsRollback = value;
            }
        }

        public bool FeatureUpdateService
        {
            get { return featureUpdateService; }
        }

        public bool FeaturePublicApi
        {
            get
            {
                return featurePublicApi;
            }
        }

        public List<string> PreEikon4AddonDatabaseNoVersion
        {
            get
            {
                return _PreEikon4AddonDatabaseNoVersion;
            }
        }

        public string VersionDesktop
        {
            get
            {

                return _VersionDesktop;
            }
        }

        /// <summary>
        /// Does not depend on the loaded file: on every read it enumerates the installed Windows
        /// services and returns true when any of them has the fixed service name, compared without
        /// regard to case.
        /// </summary>
        public bool IsServiceInstalled
        {
            get
            {
                bool result = false;
                ServiceController[] _array = ServiceController.GetServices();
                foreach (ServiceController service in _array)
                {
                    if (service.ServiceName.Equals("Minerex Calleria Update Agent", StringComparison.OrdinalIgnoreCase) == true)
                    {
                        result = true;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// The label worked out in InitializeFromFile, for example "4.0" for MSI version "9.3.1",
        /// or FriendlyVersionName when the first version part is not a number.
        /// </summary>
        public string EikonMajorVersionFriendlyName
        {
            get
            {
                return _eikonMajorVersionFriendlyName;
            }
        }
    }
}
