/*
 * Environment helpers for the partial EikonDM class: choosing the UI culture, appending records to
 * an update-history XML file, checking installed versions and add-ons, finding other Windows
 * users' installations through the ProfileList registry key, restoring EikonRoot.xml from a
 * versioned backup, and collecting local-app-data and shortcut folders. Several methods share
 * instance state. GetCurrentWindowsUsers fills currentWindowsUsers, which both Detect methods then
 * walk while adding to counters and pipe-joined location strings. The PerMachine flag decides
 * whether folder lists cover every account profile or only the current user. RecoverEikonRootXml
 * chains CheckInstallType, GetActiveProductCode, a registry lookup and a file copy, and stops with
 * -1 at the first step that fails.
 */
#define MSI_LND
#define ARM_LND

#define TRACE_CRASH
#define TRACE_UNEXPECTED_BEHAVIOR
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Xml;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM
{
    internal partial class EikonDM : IEikonDM, IAssemblyValidator
    {
        #region EikonDM package information

        /// <summary>
        /// Sets theCultureInfo only for Chinese (zh-CN) or Japanese (ja-JP), compared after
        /// ToLower, so "ZH-CN" and "zh-cn" give the same result. Any other language, such as
        /// "en-US", leaves theCultureInfo as it was before the call.
        /// </summary>
        public void DoLocalization()
        {


            // The _uiLanguage parameter takes precedence over the operating system's UI culture.
            string uiLngID = Parameters.Instance.GetValue("_uiLanguage");

            if (string.IsNullOrWhiteSpace(uiLngID))
            {
                // Fallback path: when the parameter is blank, the name of the thread's current UI
                // culture is used instead.
                uiLngID = CultureInfo.CurrentUICulture.Name;
            }

            // The invariant culture has an empty Name, so this guard covers the case where neither
            // source gives a language.
            if (!string.IsNullOrWhiteSpace(uiLngID))
            {
                if(uiLngID.ToLower() == "zh-cn")
                {
                    theCultureInfo = new CultureInfo("zh-CN");
                    return;
                }  
                else if(uiLngID.ToLower() == "ja-jp")
                {
                    theCultureInfo = new CultureInfo("ja-JP");
                } 
            }

        }
        #endregion
      
        #region UpdatesHistoryXml
        /// <summary>                                                                       
        /// ManageUpdatesHistoryXml  
        /// Manage the record of change is written to current UpdatesHistoryXmlLocation                       
        /// </summary>
        /// <param name="InstallorUninstall">the action to be recorded</param>
        /// <param name="uhXmlTemplatePath">the path to the update history template XML file</param>
        /// <param name="isProduct">true for a product template, false for an item template</param>
        private bool ManageUpdatesHistoryXml(string InstallorUninstall, string uhXmlTemplatePath, bool isProduct = true)
        {
            // The BlocLog object is disposed when the using block ends, so it brackets the whole
            // method under "<type>.<method>" for logging.
            using (new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // variables to create new update
                string updateHistoryFileLocation = String.Empty;
                // Holds the child nodes of the template's Update element. It is used only in the
                // product branch.
                XmlNodeList updatehistoryActionList = null;
                XmlDocument updateHistoryTemplate = new XmlDocument();
                XmlDocument updateHistoryXmlLocation = new XmlDocument();

                // Maps element name to text. Each entry later becomes one child element of the new
                // Update record, and entries are removed as they are written.
                Dictionary<string, string> dictionUpdateHistory = new Dictionary<string, string>();

                updateHistoryFileLocation = this.UpdatesHistoryXmlLocation;
                // The path is passed by ref, so whatever Expand leaves in it is the location read
                // and written below.
                Parameters.Instance.Expand(ref updateHistoryFileLocation);


                // Any exception in the steps below is logged as an error and turns into a false
                // return.
                try
                {
                    //by default, only write the update history xml for EikonRoot.xml, such ass EIKON update, Data module update etc.  where isProduct = true
                    if (isProduct)
                    {
                        //First, find out the Update history xml template and read all its attributes (configuration part).
                        if (fileUtilities.FileExists(uhXmlTemplatePath) && xmlUtilities.loadDocumentFromUrl(ref updateHistoryTemplate, (uhXmlTemplatePath)) == 0)
                        {
                            // Product template: every child of the first /UpdateHistory/Update
                            // element becomes a name/text pair.
                            dictionUpdateHistory.Clear();
                            string ndNameT = String.Empty;
                            string ndInnerTextT = String.Empty;
                            // If the template has no /UpdateHistory/Update node, update is null,
                            // the next line throws, and the catch returns false.
                            XmlNode update = updateHistoryTemplate.DocumentElement.SelectSingleNode("/UpdateHistory/Update");
                            updatehistoryActionList = update.ChildNodes;
                            if (updatehistoryActionList != null)
                            {
                                int totalNode = updatehistoryActionList.Count;
                                for (int i = 0; i < totalNode; i++)
                                {
                                    ndNameT = updatehistoryActionList[i].Name;
                                    ndInnerTextT = updatehistoryActionList[i].InnerText;
                                    // Dictionary.Add throws on a repeated key. For example, a
                                    // template Update with two <Name> children ends in the catch
                                    // and a false return.
                                    dictionUpdateHistory.Add(ndNameT, ndInnerTextT);
                                }
                            }
                        }
                        else
                        {
                            // Only a warning here. The method goes on with an empty dictionary, so
                            // the record still gets Action and ActionDate plus empty Type, Name,
                            // Version and Build elements.
                            logger.Warning("Cannot find the EikonRoot template files.");
                        }
                    }
                    else
                    {
                        // Item template: only four fixed fields are read from the /Item element.
                        if (fileUtilities.FileExists(uhXmlTemplatePath) && xmlUtilities.loadDocumentFromUrl(ref updateHistoryTemplate, (uhXmlTemplatePath)) == 0)
                        {
                            XmlElement xmlContent = updateHistoryTemplate.DocumentElement;
                            dictionUpdateHistory.Clear();

                            // A missing node gives an empty string through the "" default, so all
                            // four keys are always present in this branch.
                            dictionUpdateHistory.Add("Type", xmlUtilities.GetNodeChildText(xmlContent, "/Item/Type", ""));
                            dictionUpdateHistory.Add("Name", xmlUtilities.GetNodeChildText(xmlContent, "/Item/Name", ""));
                            dictionUpdateHistory.Add("Version", xmlUtilities.GetNodeChildText(xmlContent, "/Item/Version", ""));
                            dictionUpdateHistory.Add("Build", xmlUtilities.GetNodeChildText(xmlContent, "/Item/Build", ""));
                        }
                        else
                        {
                            // Unlike the product branch, a missing or unreadable item template
                            // stops the method before the history file is touched.
                            return false;
                        }

                    }

                    //Second, if the update history xml does not exist in current viewer local cache, we will create it and save to the local cache.
                    if (!fileUtilities.FileExists(updateHistoryFileLocation))
                    {
                        // The history file does not exist yet, so its parent folder is created
                        // first to let the save succeed.
                        string UHFolder = String.Empty;
                        UHFolder = fileUtilities.GetParentFolder(updateHistoryFileLocation);

                        if (!fileUtilities.FolderExists(UHFolder))
                        {
                            // MakeDir runs only when the folder is missing.
                            fileUtilities.MakeDir(UHFolder);
                        }

                        // A new history file holds just an XML declaration and an empty
                        // UpdateHistory root. Records are added in the next step.
                        XmlDocument updateHistoryBlankDoc = new XmlDocument();
                        //Set <?xml version="1.0" encoding="utf8" ?>
                        XmlNode xmlHead = updateHistoryBlankDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                        updateHistoryBlankDoc.AppendChild(xmlHead);

                        XmlElement historyElt = updateHistoryBlankDoc.CreateElement("UpdateHistory");
                        updateHistoryBlankDoc.AppendChild(historyElt);

                        // saveDocument reports success as 0. Any other code means the empty file
                        // was not written, and the method returns false.
                        if (xmlUtilities.saveDocument(updateHistoryBlankDoc, updateHistoryFileLocation, true) != 0)
                        {
                            logger.Warning("This file cannot be saved correctly: {0}", updateHistoryFileLocation);
                            return false;
                        }
                    }

                    //Third, if the update history xml existed in the viewer cache, we do update and save it.
                    if (fileUtilities.FileExists(updateHistoryFileLocation))
                    {
                        // This loads either the file that was just created or the one that already
                        // existed, so both cases share the same append logic.
                        if (xmlUtilities.loadDocumentFromUrl(ref updateHistoryXmlLocation, updateHistoryFileLocation) == 0)
                        {
                            // The UpdateHistory root; the new Update element is added under it.
                            XmlNode updateHistoryXmlList = updateHistoryXmlLocation.DocumentElement.SelectSingleNode("/UpdateHistory");


                            //create a new XmlDocument node for record by itself
                            XmlElement updateRecordingElement = updateHistoryXmlLocation.CreateElement("Update");
                            // Action always comes from the InstallorUninstall argument. A template
                            // entry named Action is removed so the loop below does not write a
                            // second one.
                            XmlElement recordActionNode = updateHistoryXmlLocation.CreateElement("Action");
                            recordActionNode.InnerText = InstallorUninstall;
                            dictionUpdateHistory.Remove("Action");

                            // Type, Name, Version and Build are always written in this fixed
                            // order, even when empty. Each key used is removed from the
                            // dictionary.
                            XmlElement recordTypeNode = updateHistoryXmlLocation.CreateElement("Type");
                            if(dictionUpdateHistory.ContainsKey("Type"))
                            {
                                recordTypeNode.InnerText = dictionUpdateHistory["Type"];
                                dictionUpdateHistory.Remove("Type");
                            }
                            XmlElement recordNameNode = updateHistoryXmlLocation.CreateElement("Name");
                            if(dictionUpdateHistory.ContainsKey("Name"))
                            {
                                 recordNameNode.InnerText = dictionUpdateHistory["Name"];
                                dictionUpdateHistory.Remove("Name");
                            }

                            XmlElement recordVersionNode = updateHistoryXmlLocation.CreateElement("Version");
                            if (dictionUpdateHistory.ContainsKey("Version"))
                            {
                                recordVersionNode.InnerText = dictionUpdateHistory["Version"];
                                dictionUpdateHistory.Remove("Version");
                            }

                            XmlElement recordBuildNode = updateHistoryXmlLocation.CreateElement("Build");
                            if(dictionUpdateHistory.ContainsKey("Build"))
                            {
                                recordBuildNode.InnerText = dictionUpdateHistory["Build"];
                                dictionUpdateHistory.Remove("Build");
                            }

                            // ActionDate is the first pattern from the culture's short-date ('d')
                            // list, a space, then the first pattern from its short-time ('t')
                            // list, both from local time.
                            XmlElement recordDateNode = updateHistoryXmlLocation.CreateElement("ActionDate");
                            DateTime theCurrentDateAndTime = DateTime.Now;
                            string theShortDate = theCurrentDateAndTime.GetDateTimeFormats('d')[0];
                            string theLongTime = theCurrentDateAndTime.GetDateTimeFormats('t')[0];

                            recordDateNode.InnerText = theShortDate + " " + theLongTime;
                            // Removes any ActionDate from the template so the generic loop does
                            // not write a second date element.
                            dictionUpdateHistory.Remove("ActionDate");

                            // The six fixed elements come first in each record, whatever order the
                            // template used.
                            updateRecordingElement.AppendChild(recordActionNode);
                            updateRecordingElement.AppendChild(recordTypeNode);
                            updateRecordingElement.AppendChild(recordNameNode);
                            updateRecordingElement.AppendChild(recordVersionNode);
                            updateRecordingElement.AppendChild(recordBuildNode);
                            updateRecordingElement.AppendChild(recordDateNode);

                            // Leftover template entries are appended after the fixed six. For
                            // example, template children Action, Type, Name, Version, Build,
                            // Component give Component as the seventh element.
                            if(dictionUpdateHistory.Count > 0)
                            {
                                // The loop walks a copied list, so removing keys from the
                                // dictionary inside the loop does not break the enumeration.
                                foreach(var item in new List<KeyValuePair<string, string>>(dictionUpdateHistory))
                                {
                                    XmlElement otherButNecessaryNode = updateHistoryXmlLocation.CreateElement(item.Key);
                                    otherButNecessaryNode.InnerText = item.Value;
                                    dictionUpdateHistory.Remove(item.Key);
                                    updateRecordingElement.AppendChild(otherButNecessaryNode);
                                    // The copy has as many items as the dictionary had, so the
                                    // loop ends once the dictionary is emptied.
                                    if(dictionUpdateHistory.Count == 0)
                                    {
                                        break;
                                    }
                                }
                            }

                            // New records go at the end of the root, so the file lists actions in
                            // the order they were recorded.
                            updateHistoryXmlList.AppendChild(updateRecordingElement);
                        
                            updateHistoryXmlLocation.AppendChild(updateHistoryXmlList);

                            //override the xml in the cache.
                            xmlUtilities.saveDocument(updateHistoryXmlLocation, updateHistoryFileLocation, true);
                        }
                        else
                        {
                            // An existing history file that cannot be loaded makes the method
                            // return false without writing anything.
                            return false;
                        }
                    }
                    // Reached after a successful append, and also when the file was missing right
                    // after the create step.
                    return true;
                }

                catch (Exception e)
                {
                    // Only the exception message is logged. The caller gets false.
                    logger.Error("UpdatesHistory.xml cannot update properly. The reason is: [{0}]", e.Message);
                    return false;
                }

            }
        }

        #endregion

        #region Folder Right Managemnet
        #region AdjustCommonTRFolderPermission
        /// <summary>
        /// Give the write access to user in Common TR folder.
        /// *** This is just a temporary solution for Common TR folder change permission before ***
        /// *** Eikon installed. The permanent solution and proper way should be running in  ***
        /// *** UAC mode or an external operation to change permission even Eikon is running.***
        /// </summary>
        public int AdjustCommonTRFolderPermission()
        {
            //3.2.1.0 change for Eikon running as admin won't have write access to common TR folder 
            // after the common folder write access is changed after DM starts. 
            int retCode = 0;
            // retCode is never changed, so the method returns 0 whatever SetDirectoryForEveryone
            // does.
            SystemUtilities.SetDirectoryForEveryone(CommonTRFolder);

            return retCode;
        }
        #endregion

        /// <summary>
        /// Check if the target version has been removed or not
        /// </summary>
        public bool IsThisVersionAlreadyRemoved(string versionToDelete)
        {
            bool ret = false;
            var xmlDoc = new XmlDocument();
            int result = -1;
            Predicate<string> predicate = null;

            //a blank string means it is not installed
            if (string.IsNullOrEmpty(versionToDelete))
            {
                // A blank version counts as not installed, so it is reported as already removed.
                return true;
            }

            try
            {
                //get the installed versions
                string installedVersions = string.Empty;
                // If EikonRoot.xml cannot be loaded, installedVersions stays empty. Split then
                // returns one empty entry, which a non-empty version cannot prefix-match, so the
                // result is true.
                if (xmlUtilities.loadDocumentFromUrl(ref xmlDoc, this.EikonRootXMLPath) == 0)
                {
                    installedVersions = xmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "//Product//InstalledVersions", "");
                }
                //split them into a list
                string[] installedVersionList = installedVersions.Split(',');

                //check if the target version is in the list
                if (null == predicate)
                {
                    predicate = delegate(string item) { return item.StartsWith(versionToDelete); };
                }
                result = Array.FindIndex(installedVersionList, predicate);

            }
            catch (Exception)
            {
                // Any failure while reading the installed list is treated as the version being
                // already removed.
                return true;
            }


            //if the version has been removed from the list, return true
            if (result == -1)
            {
                ret = true;
            }

            return ret;
        }
        #endregion

        #region ToInstallFolder
        public string ToInstallFolder
        {
            get
            {
                // The ToInstall folder sits directly under CommonTrd6Folder. It is rebuilt on each
                // read.
                return QUADARIO.EikonDM.Utilities.FileUtilities.Combine(CommonTrd6Folder, "ToInstall");
            }
        }
        #endregion

        #region Windows Username
        /// <summary>
        /// Returns the live list that GetCurrentWindowsUsers rebuilds. Callers see it change on the
        /// next detection call.
        /// </summary>
        public List<string> CurrentWindowsUsers
        {
            get { return this.currentWindowsUsers; }
        }
        #endregion

        #region GetCurrentWindowsUsers
        private void GetCurrentWindowsUsers()
        {
            using (new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // The list is cleared first, so repeated calls do not duplicate names.
                currentWindowsUsers.Clear();
                string regPathProfileList = @"Software\Microsoft\Windows NT\CurrentVersion\ProfileList";
                // Read-only open of the machine-wide profile list under HKLM.
                RegistryKey pk = Registry.LocalMachine.OpenSubKey(regPathProfileList);

                string[] profileSids = pk.GetSubKeyNames();

                foreach (string s in profileSids)
                {
                    SecurityIdentifier si = null;
                    try
                    {
                        // The SecurityIdentifier constructor throws for a name that is not a valid
                        // SID, and that subkey is then skipped.
                        si = new SecurityIdentifier(s);
                    }
                    catch
                    {
                        continue;
                    }

                    // IsAccountSid drops well-known SIDs that are not accounts, such as
                    // LocalSystem's S-1-5-18, so only account profiles remain.
                    if (si.IsAccountSid())
                    {
                        try
                        {
                            // Translate throws when the SID no longer maps to an account. Such a
                            // profile is traced and left out.
                            currentWindowsUsers.Add(si.Translate(typeof(NTAccount)).ToString());
                        }
                        catch (Exception e9)
                        {
                            this.logger.Trace(e9.Message);
                        }
                    }
                }
            }
        }
        #endregion

        #region Current Users SID
        /// <summary>
        /// Store the current user's SID, will be used to remove current user's shortcuts
        /// </summary>
        public List<string> CurrentUsersSID
        {
            get { return currentUsersSID; }
            set { currentUsersSID = value; }
        }
        #endregion

        #region other user's per-user installation
        /// <summary>
        /// Pipe-separated entries built by DetectAllPerUserInstallations, each in the form
        /// "&lt;EikonRoot.xml path&gt;, (v&lt;version&gt;)".
        /// </summary>
        public string OtherPerUserLocations
        {
            get { return otherPerUserLocations; }
        }

        public string OtherPerUserEikon3XLocations
        {
            get { return otherPerUserEikon3XLocations; }
        }
        #endregion

        #region Detect other users per-user installation
        /// <summary>
        /// For each account name, builds that user's local app data path by swapping the current
        /// user's profile folder name inside the current user's local app data path, then checks
        /// for EikonRoot.xml under the Eikon Data folder. Unlike the 3.x variant, the current user
        /// is not skipped. The counter, the location string and the path list are only added to
        /// here, never reset.
        /// </summary>
        public int DetectAllPerUserInstallations()
        {
            using (new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                try
                {
                    GetCurrentWindowsUsers();
                    string myUserProfile = System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    string myLocalAppData = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    string otherUserReleaseVersion = string.Empty;

                    logger.Trace("myUserProfile: {0}", myUserProfile);

                    string myUserName = System.IO.Path.GetFileName(myUserProfile);
                    logger.Trace("myUserName: {0}", myUserName);

                    foreach (string A in this.currentWindowsUsers)
                    {
                        string otherUserName = A.Substring(A.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
                        logger.Trace("otherUserName:{0}", otherUserName);

                        string otherUserLocalAppData = myLocalAppData.Replace(myUserName, otherUserName);
                        logger.Trace("otherUserLocalAppData:{0}", otherUserLocalAppData);


                        // Combined path: <local app data>\<vendor folder>\Eikon
                        // Data\EikonRoot.xml.
                        string otherUserEikonRootXml = fileUtilities.Combine(otherUserLocalAppData, @"Minerex Calleria");
                        otherUserEikonRootXml = fileUtilities.Combine(otherUserEikonRootXml, @"Eikon Data");
                        otherUserEikonRootXml = fileUtilities.Combine(otherUserEikonRootXml, @"EikonRoot.xml");

                        if (fileUtilities.FileExists(otherUserEikonRootXml))
                        {
                            logger.Trace("Other per-user installation exists: {0} ", otherUserEikonRootXml);
                            allPerUserInstallationCounts++;

                            // The version comes from the CurrentVersion node, or is empty if
                            // unreadable, giving a suffix such as ", (v)" or ", (v4.0.1)".
                            otherUserReleaseVersion = ReadOtherPerUserVersion(otherUserEikonRootXml);
                            otherUserReleaseVersion = ", (v" + otherUserReleaseVersion + ")";
                            otherPerUserLocations += "|" + otherUserEikonRootXml + otherUserReleaseVersion;
                            // The paths are also kept in a list, so callers can use them without
                            // parsing the pipe-joined string.
                            allPerUserXmlPaths.Add(otherUserEikonRootXml);
                        }
                    }

                    //remove the heading |
                    if (!string.IsNullOrWhiteSpace(otherPerUserLocations))
                    {
                        // Every entry is prefixed with "|", so only the leading separator needs
                        // removing.
                        otherPerUserLocations = otherPerUserLocations.TrimStart('|');
                    }

                    // Returns the running field value, which includes counts from any earlier
                    // call.
                    return allPerUserInstallationCounts;
                }
                catch (Exception e10)
                {
                    // Errors are only traced. The count reached before the failure is returned.
                    this.logger.Trace(e10.Message);
                    return allPerUserInstallationCounts;
                }
            } // using
        }

        /// <summary>
        /// Same per-user scan as above, but looks for TRD_*.xml files directly under each user's
        /// vendor folder, skips the current user, and reads the version from MSIProductVersion of
        /// the first file found.
        /// </summary>
        public int DetectAllPerUserEikon3xInstallations()
        {
            using (new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                try
                {
                    string[] fileList;
                    GetCurrentWindowsUsers();
                    string myUserProfile = System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    string myLocalAppData = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    string otherUserReleaseVersion = string.Empty;

                    logger.Information("myUserProfile:{0}", myUserProfile);

                    string myUserName = System.IO.Path.GetFileName(myUserProfile);
                    logger.Information("myUserName:{0}", myUserName);

                    foreach (string A in this.currentWindowsUsers)
                    {
                        string otherUserName = A.Substring(A.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
                        logger.Information("otherUserName:{0}", otherUserName);

                        string otherUserLocalAppData = myLocalAppData.Replace(myUserName, otherUserName);
                        logger.Information("otherUserLocalAppData:{0}", otherUserLocalAppData);

                        string otherUserEikon3XLocation = fileUtilities.Combine(otherUserLocalAppData, @"Minerex Calleria");

                        // The name comparison ignores case, so the current user's own installation
                        // is never counted here.
                        if (!myUserName.Equals(otherUserName, StringComparison.OrdinalIgnoreCase))
                        {
                            fileList = FileUtilities.SearchFileByPattern(otherUserEikon3XLocation, @"TRD_*.xml", false);

                            // Only the first matching file is used for both the version and the
                            // recorded XML path.
                            if (fileList.Length > 0)
                            {
                                logger.Information("Other Eikon 3.x per-user installation exists: {0} ", otherUserEikon3XLocation);
                                allPerUserEikon3xInstallationCounts++;

                                // "3X" makes ReadOtherPerUserVersion read MSIProductVersion
                                // instead of CurrentVersion.
                                otherUserReleaseVersion = ReadOtherPerUserVersion(fileList[0], @"3X");
                                otherUserReleaseVersion = ", (v" + otherUserReleaseVersion + ")";
                                otherPerUserEikon3XLocations += "|" + otherUserEikon3XLocation + otherUserReleaseVersion;

                                allPerUserEikon3xXmlPaths.Add(fileList[0]);
                            }
                        }
                    }

                    //remove the heading |
                    if (!string.IsNullOrWhiteSpace(otherPerUserEikon3XLocations))
                    {
                        // Removes the leading "|" that the first appended entry carried.
                        otherPerUserEikon3XLocations = otherPerUserEikon3XLocations.TrimStart('|');
                    }

                    return allPerUserEikon3xInstallationCounts;
                }
                catch (Exception e10)
                {
                    this.logger.Trace(e10.Message);
                    // Errors are traced, and the count reached so far is returned.
                    return allPerUserEikon3xInstallationCounts;
                }
            }//using
        }

        /// <summary>
        /// Returns the version text from a child of the document root: MSIProductVersion when
        /// majorVersion is "3X" (case ignored), otherwise CurrentVersion. A blank path, a missing
        /// file, a failed load or an exception each give an empty string.
        /// </summary>
        string ReadOtherPerUserVersion(string xmlFile, string majorVersion = "")
        {
            using (new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(xmlFile))
                    {
                        Logger.Trace("[{0}] is empty.", xmlFile);
                        return "";
                    }

                    if (!FileUtilities.FileExists(xmlFile))
                    {
                        Logger.Trace("[{0}] does not exist.", xmlFile);
                        return "";

                    }

                    XmlDocument versionXml = new XmlDocument();
                    // loadDocumentFromUrl reports success as 0. Any other code stops here with an
                    // empty result.
                    if (QUADARIO.EikonDM.Utilities.XmlUtilities.loadDocumentFromUrl(ref versionXml, xmlFile) != 0)
                    {
                        Logger.Trace("Cannot load xml document from [{0}]", xmlFile);
                        return "";
                    }

                    if (majorVersion.Equals("3X", StringComparison.OrdinalIgnoreCase))
                    {
                        // The node name is looked up from DocumentElement, so the version element
                        // is expected just under the root.
                        return XmlUtilities.GetNodeChildText(versionXml.DocumentElement, "MSIProductVersion", "");
                    }
                    else
                    {
                        return XmlUtilities.GetNodeChildText(versionXml.DocumentElement, "CurrentVersion", "");
                    }
                }
                catch (Exception e)
                {
                    Logger.Trace(e.Message);
                    return "";
                }
            }

        }
        #endregion

        #region Get message from ResourcesXML/EikonDM_en.xml file
        /// <summary>
        /// Loads the embedded English message resource on every call and returns the text child of
        /// the first msg element whose id attribute equals msgID. If nothing matches or anything
        /// fails, it returns an empty string.
        /// </summary>
        public string GetMessageFromResourceXML(string msgID)
        {
            //Get  ResourcesXML/EikonDM_en.xml file from resouce
            string strMsg = string.Empty;
            StreamReader stream = null;
            try
            {
                // GetManifestResourceStream returns null when no resource has this name. The
                // StreamReader constructor then throws, and the catch returns an empty string.
                Stream fileStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TR.EikonDM.Configuration.ResourcesXML.EikonDM_en.xml");
                stream = new StreamReader(fileStream);
                XmlDocument xmlContent = new XmlDocument();
                xmlContent.LoadXml(stream.ReadToEnd());
                // The reader is disposed once its text is read. The catch disposes it only when an
                // error happens before this line.
                stream.Dispose();
                // msgID is placed inside the quoted XPath attribute test. An id containing a
                // single quote makes the expression invalid, which ends in the catch.
                XmlNodeList ndList = xmlUtilities.GetChildElement(xmlContent.DocumentElement, String.Format("/messages/group/msg[@id='{0}']", msgID));
                int nodeCount = ndList.Count;
                if (nodeCount > 0)
                {
                    // A matching msg without a text child throws here. strMsg is still empty, so
                    // the catch returns an empty string.
                    strMsg = ndList[0].SelectSingleNode("text").InnerText;
                }
                return strMsg;
            }
            catch (Exception e)
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
                logger.Warning("CollectData -> " + e.Message);
                return strMsg;
            }

        }
        #endregion

        #region IsSignOnRequired
        /// <summary>
        /// True for any _sso value except exactly "0", including an empty value, so sign-on counts
        /// as required unless it is turned off explicitly.
        /// </summary>
        public bool IsSignOnRequired
        {
            get
            {
                bool ret = false;
                if (Parameters.Instance.GetValue("_sso") != "0")
                {
                    ret = true;
                }
                return ret;
            }
        }
        #endregion

        #region AssemblyConfigurationPath
        public string AssemblyConfigurationPath
        {
            get
            {
                // The path is <expanded local cache>\EikonDM\EikonDMAssemblyConfiguration.xml,
                // built again on every read.
                return fileUtilities.Combine(fileUtilities.Combine(this.LocalCacheFolderExpand, "EikonDM"), "EikonDMAssemblyConfiguration.xml");
            }
        }
        #endregion

        #region Check Addon Database
        /// <summary>
        /// Check local addon database to see if the addon is alreay installed
        /// </summary>
        /// <param name="stringIDToCheck">The stringID which is going to be checked</param>
        /// <param name="existingStringID">If it exists in the database, return it's stringID as well</param>
        /// <returns>1: exist same version addon is installed  2: exist another version addon is installed 0: Not found</returns>
        public int IsThisAddonAlreadyInstalled(string stringIDToCheck, ref string existingStringID)
        {
            // Splits the string ID into a key and a version, then looks the key up in
            // CurrentAddonDatabase, which maps key to installed version.
            using (new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                string keyToCheck = "";
                string versionToCheck = "";

                SeparateStringID(stringIDToCheck, ref keyToCheck, ref versionToCheck);
                logger.Trace("Addon to check:{0} : {1} : {2}", stringIDToCheck, keyToCheck, versionToCheck);
                // The lookup uses whatever key comparer CurrentAddonDatabase was built with.
                if (CurrentAddonDatabase.ContainsKey(keyToCheck))
                {
                    // The version match is an exact, case-sensitive string equality.
                    if (versionToCheck == CurrentAddonDatabase[keyToCheck])
                    {
                        logger.Trace("This version of this addon is installed");
                        existingStringID = stringIDToCheck;
                        return 1;
                    }
                    else
                    {
                        logger.Trace("Another version of this addon is installed");
                        // The existing ID is rebuilt by joining the key and the installed version
                        // with no separator.
                        existingStringID = keyToCheck + CurrentAddonDatabase[keyToCheck];
                        return 2;
                    }
                }
                else
                {
                    logger.Trace("None if this type of addon is installed");
                    existingStringID = "";
                    return 0;
                }
            }//using

        }
        #endregion

        #region Sign In/Out Status
        public bool IsSignedOn
        {
            get { return _isSignedOn; }
            set { _isSignedOn = value; }
        }


        #endregion

        #region RecoverEikonRootXml

        /// <summary>
        /// Restores the live EikonRoot.xml by copying &lt;data folder&gt;\&lt;active
        /// version&gt;\Setup\Root.XML\EikonRoot.xml over it. Returns 0 when the copy succeeds and
        /// -1 at the first failing step: install type, install location, Eikon.exe.xml, BinFolder,
        /// backup file or copy.
        /// </summary>
        public int RecoverEikonRootXml()
        {
            using (new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                string productCode = string.Empty;
                string productInstallLocation = string.Empty;
                string majorVersion = string.Empty;
                string eikonDataLocation = string.Empty;
                string installType = string.Empty;
                string backupEikonRootLocation = string.Empty;
                string eikonActiveConfigurationXmlFileLocation = string.Empty;

                // Per-machine is checked first, so when both locations hold EikonRoot.xml the
                // per-machine folder is used.
                installType = CheckInstallType();

                if (installType == "PerMachine")
                {
                    // CommonApplicationData, typically C:\ProgramData, is the per-machine data
                    // root.
                    eikonDataLocation = fileUtilities.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Minerex Calleria\\Eikon Data");
                    logger.Trace("Backup EikonRoot.xml is found in per-machine location [{0}].", eikonDataLocation);
                }
                else if (installType == "PerUser")
                {
                    eikonDataLocation = fileUtilities.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria\\Eikon Data");
                    logger.Trace("Backup EikonRoot.xml is found in per-user location [{0}].", eikonDataLocation);
                }
                else
                {
                    logger.Trace("EikonDM cannot get installation type (per-machine or per-user). The recovering EikonRoot.xml is stopped.");
                    return -1;
                }

                // GetActiveProductCode falls back to a built-in default code, so productCode is
                // never empty here.
                productCode = GetActiveProductCode(eikonDataLocation);
                logger.Trace("Active ProductCode value is [{0}]", productCode);

                // The HKLM uninstall key is tried first. The HKCU key is read only when HKLM gave
                // no InstallLocation.
                regUtilities.ReadRegistryValue("HKLM\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + productCode, "InstallLocation", ref productInstallLocation, false);

                if (string.IsNullOrEmpty(productInstallLocation) && !regUtilities.ReadRegistryValue("HKCU\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + productCode, "InstallLocation", ref productInstallLocation, false))
                {
                    logger.Trace("EikonDM cannot get InstallLocation value from registry key. The recovering EikonRoot.xml is stopped.");
                    return -1;
                }

                string curVersion = string.Empty;
                eikonActiveConfigurationXmlFileLocation = fileUtilities.Combine(productInstallLocation, "Eikon.exe.xml");
                if (fileUtilities.FileExists(eikonActiveConfigurationXmlFileLocation))
                {
                    XmlDocument activeCfgDoc = new XmlDocument();
                    // With a null XmlResolver the load does not fetch external resources such as
                    // DTDs.
                    activeCfgDoc.XmlResolver = null;
                    // This Load call is not inside a try block in this method, so a malformed
                    // Eikon.exe.xml raises to the caller.
                    activeCfgDoc.Load(eikonActiveConfigurationXmlFileLocation);
                    // BinFolder holds a path inside the active version's folder. Its parent folder
                    // name identifies that version.
                    curVersion = xmlUtilities.GetNodeChildText(activeCfgDoc, "//Eikon/BinFolder", string.Empty);                    
                    if (string.IsNullOrEmpty(curVersion))
                    {
                        logger.Trace("EikonDM cannot get active version from Eikon.exe.xml. The recovering EikonRoot.xml is stopped.");
                        return -1;
                    }
                    else
                    {
                        // Takes the name of BinFolder's parent folder. A BinFolder ending in
                        // ...\4.0.1\Bin gives "4.0.1".
                        majorVersion = fileUtilities.GetFileName(fileUtilities.GetParentFolder(curVersion));
                        logger.Trace("Active version is [{0}]", majorVersion);
                    }
                }
                else
                {
                    logger.Trace("EikonDM cannot get active version from Eikon.exe.xml. The recovering EikonRoot.xml is stopped.");
                    return -1;
                }

                string finalLocationForCurrentEikonRoot = string.Empty;

                //It may be a copy of [targetLocation]\<version>\Setup\Root.XML\EikonRoot.xml in Data module temp folder
                backupEikonRootLocation = fileUtilities.Combine(eikonDataLocation, majorVersion + "\\Setup\\Root.XML\\EikonRoot.xml");

                //Location for current EikonRoot.xml;
                finalLocationForCurrentEikonRoot = fileUtilities.Combine(eikonDataLocation, "EikonRoot.xml");

                // The copy overwrites any current EikonRoot.xml, since the overwrite flag is true.
                if (fileUtilities.FileExists(backupEikonRootLocation))
                {
                    logger.Trace("Backup EikonRoot.xml location is [{0}]", backupEikonRootLocation);

                    if (!fileUtilities.CopyFile(backupEikonRootLocation, finalLocationForCurrentEikonRoot, true))
                    {
                        logger.Trace("EikonDM cannot copy backup EikonRoot.xml file. The recovering EikonRoot.xml is stopped.");
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    logger.Trace("EikonDM cannot find backup EikonRoot.xml location. The recovering EikonRoot.xml is stopped.");
                    return -1;
                }
            }//using
        }

        #region get activeProductCode
        /// <summary>
        /// Get current active ProductCode value based on data folder insde the eikonDataLocation
        /// </summary>
        /// <param name="eikonDataLocation"></param>
        /// <returns>activeProductCode</returns>
        string GetActiveProductCode(string eikonDataLocation)
        {
            // Starts from a built-in default code. It then scans the data folder's subfolders
            // whose names contain a digit, reads ProductCode from each Setup\MSI\Eikon.msi, and
            // removes duplicates. One distinct code is returned as is. With several, the first one
            // found installed wins. With none, or if nothing is installed, the default stays.
            string activeProductCode = string.Empty;

            string eikonMsiPath = string.Empty;
            string defaultValueForActiveProductCode = "{19C7ABD4-4445-48B0-9D02-5A706D080688}";

            //Assign this value before we do actual place checking.
            activeProductCode = defaultValueForActiveProductCode;

            List<string> productCodeList = new List<string>();

            try
            {
                DirectoryInfo eikonDataDir = new DirectoryInfo(eikonDataLocation);
                // GetDirectories throws when the folder does not exist, and the catch returns the
                // default code.
                DirectoryInfo[] eikonDataSubDir = eikonDataDir.GetDirectories();


                // The test is only whether the folder name contains a digit anywhere. "4.0.1"
                // passes, and so would any other name with a digit.
                for (UInt32 i = 0; i < eikonDataSubDir.Length; i++)
                {
                    // Subfolders should be named 6.*.*.*
                    Match match = Regex.Match(eikonDataSubDir[i].Name, @"[0-9]");

                    // This is a valid Eikon folder
                    if (match.Success)
                    {
                        eikonMsiPath = Path.Combine(eikonDataLocation, eikonDataSubDir[i].Name + @"\Setup\MSI\Eikon.msi");

                        if (fileUtilities.FileExists(eikonMsiPath))
                        {
                            string productCode1 = string.Empty;
                            // A failed property read or an empty code is skipped for that folder.
                            if (msiUtilities.GetMSIProperty(eikonMsiPath, "ProductCode", ref productCode1))
                            {
                                if (!string.IsNullOrEmpty(productCode1))
                                {
                                    // Several version folders can share one MSI ProductCode, so
                                    // each code is kept only once.
                                    if (!productCodeList.Contains(productCode1))
                                    {
                                        //Add productCode value to productCodeList
                                        productCodeList.Add(productCode1);
                                    }
                                }
                            }
                        }
                    }// This is a valid Eikon folder  
                }//foldersList from eikonDataLocation items

                if (productCodeList.Count == 1)
                {
                    activeProductCode = productCodeList[0];
                }
                else if (productCodeList.Count > 1)
                {
                    // Checked in folder enumeration order. The first code the MSI utilities report
                    // as installed is taken.
                    for (int i = 0; i < productCodeList.Count; i++)
                    {
                        if (msiUtilities.ProductIsInstalled(productCodeList[i]))
                        {
                            activeProductCode = productCodeList[i];
                            break;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                logger.Trace("An error occur while getting ProductCode of active version. Default value is set [19C7ABD4-4445-48B0-9D02-5A706D080688]. [{0}]", e.Message);
                // Any exception during the scan falls back to the default code, and the message is
                // traced.
                return defaultValueForActiveProductCode;
            }

            return activeProductCode;
        }
        #endregion

        #region Check install type is per machine or per user
        /// <summary>
        /// Find out whether the installation is per machine or per user. Per machine is checked first.
        /// </summary>
        /// <returns>"PerMachine", "PerUser" or an empty string</returns>
        private string CheckInstallType()
        {
            // Looks for EikonRoot.xml under the Eikon Data folder of CommonApplicationData first,
            // then of the current user's LocalApplicationData. Returns "PerMachine", "PerUser", or
            // "" when neither search finds the file.
            string perMachinePath = fileUtilities.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Minerex Calleria\\Eikon Data");
            string perUserPath = fileUtilities.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria\\Eikon Data");
            string[] foundfiles = fileUtilities.SearchFileByPattern(perMachinePath, "EikonRoot.xml", true);

            // A null result and an empty array are both treated as not found.
            if (foundfiles != null && foundfiles.Length != 0)
            {
                return "PerMachine";
            }
            else
            {
                foundfiles = fileUtilities.SearchFileByPattern(perUserPath, "EikonRoot.xml", true);
                if (foundfiles != null && foundfiles.Length != 0)
                {
                    return "PerUser";
                }
            }
            return "";
        }
        #endregion
        #endregion

        #region Proxy
        #region Proxy Url
        public string ProxyServerUrl
        {
            get { return proxyServerUrl; }

            set { proxyServerUrl = value; }
        }
        #endregion
        #region Proxy Username
        public string ProxyUsername
        {
            get { return proxyUsername; }

            set { proxyUsername = value; }
        }
        #endregion
        #region Proxy Password
        /// <summary>
        /// ProxyPassword is used when DM write authentication usage information on DSS.
        /// DM will collect username/password via login dialog from user.
        /// By default, current windows username/password will be used for authentication of proxy.
        /// If there is username/password input from user, ProxyPassword will be assigned from user's input.
        /// 
        /// ProxyPassword is also used for log into DSS if IsSignOnRequired is set to TRUE.
        /// </summary>
        public string ProxyPassword
        {
            get
            {
                // This property has no backing field. Every read and write goes through
                // GetProxyPassword and SetProxyPassword.
                return GetProxyPassword();
            }

            set
            {
                SetProxyPassword(value);
            }
        }
        #endregion
        #endregion
        #region OMM/MF Session
        public string MFSession
        {
            get
            {
                // Read from Parameters on each access, so later parameter changes show up here.
                return Parameters.Instance.GetValue("SESSION_MF");
            }
        }
        
        public string OMMSession
        {
            get
            {
                return Parameters.Instance.GetValue("SESSION_OMM");
            }

        }
        #endregion

        #region LOCAL_APPLICATION_DATA locations
        /// <summary>
        /// This function is used to get user's LOCAL_APPLICATION_DATA location. In perMachine
        /// mode, you will get all user profile's LOCAL_APPLICATION_DATA; In perUser mode, only
        /// get current user's LOCAL_APPLICTION_DATA.
        /// </summary>
        /// <returns>List<string>: the list of path</returns>
        public List<string> GetLocalAppDataLocation()
        {
            // The paths are built from profile data only. Whether each folder exists is not
            // checked.
            List<string> localAppDataPathList = new List<string>();

            // PerMachine: one <ProfileImagePath>\AppData\Local per account profile in ProfileList.
            // Otherwise only the current user's LocalApplicationData.
            if (PerMachine)
            {
                string regPathProfileList = @"Software\Microsoft\Windows NT\CurrentVersion\ProfileList";
                RegistryKey pk = Registry.LocalMachine.OpenSubKey(regPathProfileList);

                string[] profileSids = pk.GetSubKeyNames();

                foreach (string s in profileSids)
                {
                    SecurityIdentifier si = null;
                    // Subkey names containing ".bak" are skipped before any SID parsing.
                    if (s.Contains(".bak"))
                    {
                        continue;
                    }

                    try
                    {
                        si = new SecurityIdentifier(s);
                    }
                    catch
                    {
                        continue;
                    }

                    if (si.IsAccountSid())
                    {
                        try
                        {
                            string profileImagePath = string.Empty;
                            // A profile whose ProfileImagePath cannot be read adds no path.
                            if (regUtilities.ReadRegistryValue(@"HKLM\Software\Microsoft\Windows NT\CurrentVersion\ProfileList\" + s, "ProfileImagePath", ref profileImagePath, false))
                            {
                                localAppDataPathList.Add(fileUtilities.Combine(profileImagePath, @"AppData\Local"));
                            }

                        }
                        catch (Exception e16)
                        {
                            logger.Trace("Collecting desktop shortcut location has been failed. [{0}]", e16.Message);
                        }
                    }
                }
            }
            else
            {
                localAppDataPathList.Add(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            }
            return localAppDataPathList;
        }
        #endregion

        #region Shortcut locations
        /// <summary>
        /// This function is used to collect all desktop shortcut locations.
        /// In per-machine mode, it will collect all user desktop locations.
        /// In per-user mode, it will only collect current user's location.
        /// </summary>
        public List<string> GetLinkLocation(bool getDesktop = true, bool getTaskbar = true, bool getStartMenu = true, bool getStartMenu8 = true)
        {
            // For each profile, adds up to four folders in this order: Desktop, the TaskBar pinned
            // folder, the StartMenu pinned folder, and Start Menu\Programs, each as its flag
            // allows. All flags true with three account profiles gives twelve paths, none checked
            // for existence.
            List<string> folderPathList = new List<string>();

            if (PerMachine)
            {
                string regPathProfileList = @"Software\Microsoft\Windows NT\CurrentVersion\ProfileList";
                RegistryKey pk = Registry.LocalMachine.OpenSubKey(regPathProfileList);

                string[] profileSids = pk.GetSubKeyNames();

                foreach (string s in profileSids)
                {
                    SecurityIdentifier si = null;
                    // Profile subkeys whose names contain ".bak" are skipped.
                    if (s.Contains(".bak"))
                    {
                        continue;
                    }

                    try
                    {
                        si = new SecurityIdentifier(s);
                    }
                    catch
                    {
                        continue;
                    }

                    if (si.IsAccountSid())
                    {
                        try
                        {
                            string profileImagePath = string.Empty;
                            // The ProfileImagePath registry value gives each profile's root
                            // folder, from which the four link folders are built.
                            if (regUtilities.ReadRegistryValue(@"HKLM\Software\Microsoft\Windows NT\CurrentVersion\ProfileList\" + s, "ProfileImagePath", ref profileImagePath, false))
                            {
                                if (getDesktop)
                                {
                                    folderPathList.Add(fileUtilities.Combine(profileImagePath, "Desktop"));
                                }
                                if (getTaskbar)
                                {
                                    folderPathList.Add(fileUtilities.Combine(profileImagePath, @"AppData\Roaming\Microsoft\Internet Explorer\Quick Launch\User Pinned\TaskBar"));
                                }
                                if (getStartMenu)
                                {
                                    folderPathList.Add(fileUtilities.Combine(profileImagePath, @"AppData\Roaming\Microsoft\Internet Explorer\Quick Launch\User Pinned\StartMenu"));
                                }
                                if (getStartMenu8)
                                {
                                    folderPathList.Add(fileUtilities.Combine(profileImagePath, @"AppData\Roaming\Microsoft\Windows\Start Menu\Programs"));
                                }
                            }

                        }
                        catch (Exception e16)
                        {
                            logger.Trace("Collecting desktop shortcut location has been failed. [{0}]", e16.Message);
                        }

                    }
                }

            }
            else
            {
                // Per-user mode uses the current user's special folders, so a redirected Desktop
                // or roaming folder is followed.
                if (getDesktop)
                {
                    folderPathList.Add(System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
                }
                if (getTaskbar)
                {
                    folderPathList.Add(Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Internet Explorer\Quick Launch\User Pinned\TaskBar"));
                }

                if (getStartMenu)
                {
                    folderPathList.Add(Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Internet Explorer\Quick Launch\User Pinned\StartMenu"));
                }
                if (getStartMenu8)
                {
                    folderPathList.Add(Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Windows\Start Menu\Programs"));
                }
            }

            return folderPathList;
        }
        #endregion

        #region Backup User Manual shortcut
        /// <summary>
        /// This function is used to copy 3.x shortcut if the shortcut is pointing to current install folder.
        /// </summary>
        /// <param name="currentInstallFolder">the install folder the shortcuts have to point to</param>
        /// <param name="backupShortcutLocation">the folder the shortcuts are copied to</param>
        public void BackupUserManualShortcut(string currentInstallFolder, string backupShortcutLocation)
        {
            // Makes sure the backup folder exists, then scans every link folder of every profile
            // for top-level .lnk files. Each shortcut whose target path contains
            // currentInstallFolder, ignoring case, is copied through Backup3xShortcut. A listing
            // error affects only its own folder, but any other exception ends the whole pass.
            using (new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                try
                {
                    List<string> shortcutLocationList = new List<string>();
                    // A single Windows Script Host shell object is reused to open every shortcut.
                    IWshRuntimeLibrary.WshShell wsh = new IWshRuntimeLibrary.WshShell();

                    //make sure of another shortcutLocation exists
                    if (!fileUtilities.FolderExists(backupShortcutLocation))
                    {
                        fileUtilities.MakeDir(backupShortcutLocation);
                    }

                    //get the desktop and taskbar shortcut locations
                    shortcutLocationList = GetLinkLocation(true, true, true, true);

                    // get shortcut related with current viewer install folder 
                    for (int i = 0; i < shortcutLocationList.Count; i++)
                    {
                        string singleShortcutLocation = shortcutLocationList[i];


                        // Link folders from GetLinkLocation are not checked for existence there,
                        // so missing ones are skipped here.
                        if (Directory.Exists(singleShortcutLocation))
                        {
                            string[] shortcutFilesList = new string[0];
                            try
                            {
                                shortcutFilesList = Directory.GetFiles(singleShortcutLocation, "*.lnk", SearchOption.TopDirectoryOnly);

                            }
                            catch (Exception e2)
                            {
                                shortcutFilesList = new string[0];
                                logger.Trace("The action to get list of shortcut file for this location [{0}] has been failed. [{1}]", singleShortcutLocation, e2.Message);
                            }

                            List<String> fileList = new List<String>(shortcutFilesList);
                            if (fileList.Count > 0)
                            {
                                for (int j = 0; j < fileList.Count; j++)
                                {
                                    // This is an unfortunate issue with the IWSHShortcut cast. C# should not have to do this.
                                    IWshRuntimeLibrary.IWshShortcut sh = (IWshRuntimeLibrary.IWshShortcut)wsh.CreateShortcut(fileList[j]);
                                    // This is a substring test after lowercasing. "c:\app" would
                                    // also match a target under "c:\app2".
                                    if (sh.TargetPath.ToLower().Contains(currentInstallFolder.ToLower()))
                                    {
                                        Backup3xShortcut(backupShortcutLocation, fileList[j]);
                                    }
                                }
                            }

                        }
                    }//foreach


                }
                catch (Exception e)
                {
                    logger.Trace("The action to backup shortcut information has been failed. [{0}]", e.Message);
                }
            }//using
        }


        /// <summary>
        /// 3.x customer may use mofified shortcut to launch specific version Eikon
        /// If they uninstall 4.x, the target version is removed anyway. We just use the
        /// shortcut backup/restore to make them have base version Eikon in this case.
        /// </summary>
        /// <param name="shortcutFolder"></param>
        /// <param name="theShotcutPathOnDesktop"></param>
        private void  Backup3xShortcut(string shortcutFolder, string theShotcutPathOnDesktop)
        {

            string BackupFilePath = string.Empty;

            if (fileUtilities.FileExists(theShotcutPathOnDesktop))
            {
                string keyword = fileUtilities.GetParentFolder(System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

                // The prefix test is case-sensitive and uses the current culture.
                if (theShotcutPathOnDesktop.StartsWith(keyword))
                {
                    string shortcutFilePath = theShotcutPathOnDesktop.Remove(0, keyword.Length);
                    if (shortcutFilePath.StartsWith(@"\"))
                    {
                        // Removes the separator left after the prefix, so Combine treats the rest
                        // as a relative path.
                        shortcutFilePath = shortcutFilePath.Remove(0, 1);
                    }
                    BackupFilePath = fileUtilities.Combine(shortcutFolder, shortcutFilePath);
                    // Overwrite is false, so an existing backup copy at the same path is kept.
                    fileUtilities.CopyFile(theShotcutPathOnDesktop, BackupFilePath, false);
                }
            }

        }

        #endregion
    }
}
