/*
 * Bundles the static FileUtilities, StringUtilities, XmlUtilities, SystemUtilities and
 * MSIUtilities helpers into one object that implements their interfaces, so code can depend on
 * interfaces instead of statics. The class is partial and shares its type with the registry
 * members, and one static instance is handed out through Instance. Every member only forwards its
 * arguments and returns the helper's result unchanged, so defaults, ref results and failures all
 * come from the helper.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// The utilities as one object (EikonDM hands it out for each utilities interface); every
    /// member is the static helper of the same name.
    /// </summary>
    public partial class Utilities : IStringUtilities, IXmlUtilities, ISystemUtilities, IMSIUtilities
    {
        /// <summary>
        /// Built when the class is first used. Neither part of the class declares instance fields,
        /// so sharing one object carries no state between callers.
        /// </summary>
        private static readonly Utilities instance = new Utilities();

        /// <summary>
        /// No constructor is declared, so the implicit public one still allows other instances;
        /// they behave the same because all work is static.
        /// </summary>
        public static Utilities Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// File and folder members start here and forward to FileUtilities.
        /// </summary>
        public string[] SearchFileByPattern(string path, string pattern, bool recursive)
        {
            return FileUtilities.SearchFileByPattern(path, pattern, recursive);
        }

        public bool RemoveFile(String fileName)
        {
            return FileUtilities.RemoveFile(fileName);
        }

        public String GetParentFolder(String path)
        {
            return FileUtilities.GetParentFolder(path);
        }

        public bool FolderExists(string foldername)
        {
            return FileUtilities.FolderExists(foldername);
        }

        public bool FileExists(string filename)
        {
            return FileUtilities.FileExists(filename);
        }

        public bool URLExists(string urlString)
        {
            return FileUtilities.URLExists(urlString);
        }

        public bool IsFullPath(String path)
        {
            return FileUtilities.IsFullPath(path);
        }

        public bool Uncompress7zipArchive(String sourceFile, String targetFolder, String file, String exclude)
        {
            return FileUtilities.Uncompress7zipArchive(sourceFile, targetFolder, file, exclude);
        }

        /// <summary>
        /// This default applies only to calls made through the Utilities type; calls through an
        /// interface use the default that the interface declares.
        /// </summary>
        public bool RemoveFolder(String path, bool recursive = true)
        {
            return FileUtilities.RemoveFolder(path, recursive);
        }

        public bool LargeAddressSpaceAllowed()
        {
            return FileUtilities.LargeAddressSpaceAllowed();
        }

        public bool ExistsIn7zipArchive(String sourceFile, String name)
        {
            return FileUtilities.ExistsIn7zipArchive(sourceFile, name);
        }

        public String FindIn7zipArchive(String sourceFile, String name)
        {
            return FileUtilities.FindIn7zipArchive(sourceFile, name);
        }

        public bool MoveFolder(string source, string destination, bool force = true, bool copyIfFailed = false)
        {
            return FileUtilities.MoveFolder(source, destination, force, copyIfFailed);
        }

        public bool CopyFolder(string sourceDirName, string destDirName, bool copySubDirs)
        {
            return FileUtilities.CopyFolder(sourceDirName, destDirName, copySubDirs);
        }

        public bool WriteFile(string filePath, string input)
        {
            return FileUtilities.WriteFile(filePath, input);
        }

        public string Combine(string path1, string path2)
        {
            return FileUtilities.Combine(path1, path2);
        }

        public String GetDirectoryName(string path)
        {
            return FileUtilities.GetDirectoryName(path);
        }

        public String GetFullFilename(string path, String filename)
        {
            return FileUtilities.GetFullFilename(path, filename);
        }

        public String GetFileExtension(String filePath)
        {
            return FileUtilities.GetFileExtension(filePath);
        }

        public String GetFileName(string filePath)
        {
            return FileUtilities.GetFileName(filePath);
        }

        /// <summary>
        /// fileSize is passed by ref; its value afterwards is whatever FileUtilities.GetFileSize
        /// leaves in it.
        /// </summary>
        public bool GetFileSize(string filename, ref double fileSize)
        {
            return FileUtilities.GetFileSize(filename, ref fileSize);
        }

        public String GetFileDescription(String filePath)
        {
            return FileUtilities.GetFileDescription(filePath);
        }

        /// <summary>
        /// path is passed by ref, so the helper's change reaches the caller's own variable.
        /// </summary>
        public void AddFileName(ref String path, String fileName)
        {
            FileUtilities.AddFileName(ref path, fileName);
        }

        public String GetRandomFileName()
        {
            return FileUtilities.GetRandomFileName();
        }

        public String AddDoubleQuote(String input)
        {
            return FileUtilities.AddDoubleQuote(input);
        }

        public bool MakeDir(string targetFolder)
        {
            return FileUtilities.MakeDir(targetFolder);
        }

        public bool RemoveEmptyFolders(String path, bool recursive)
        {
            return FileUtilities.RemoveEmptyFolders(path, recursive);
        }

        public bool RemoveFolderOrDelayUntilReboot(String path)
        {
            return FileUtilities.RemoveFolderOrDelayUntilReboot(path);
        }

        public bool RemoveEmptyFolderOrDelayUntilReboot(string path, bool recursive = true)
        {
            return FileUtilities.RemoveEmptyFolderOrDelayUntilReboot(path, recursive);
        }

        public bool RecursiveRemoveFolderAtReboot(string path)
        {
            return FileUtilities.RecursiveRemoveFolderAtReboot(path);
        }

        public bool CopyFile(string sourceFileName, string destFileName, bool overwrite = false)
        {
            return FileUtilities.CopyFile(sourceFileName, destFileName, overwrite);
        }

        public Guid GenerateGuid()
        {
            return FileUtilities.GenerateGuid();
        }

        public bool MoveFile(string source, string destination, bool force)
        {
            return FileUtilities.MoveFile(source, destination, force);
        }

        public List<string> ListFiles(string path)
        {
            return FileUtilities.ListFiles(path);
        }

        public bool TryToRemove(String FolderToRemove)
        {
            return FileUtilities.TryToRemove(FolderToRemove);
        }

        public bool IsDirectoryEmpty(String path)
        {
            return FileUtilities.IsDirectoryEmpty(path);
        }

        public String GetMD5Checksum(String filePath)
        {
            return FileUtilities.GetMD5Checksum(filePath);
        }

        public string RemoveDuplicate(string input, char splitter)
        {
            return FileUtilities.RemoveDuplicate(input, splitter);
        }

        public List<string> SortDownloadedFiles(List<string> eikPaths)
        {
            return FileUtilities.SortDownloadedFiles(eikPaths);
        }

        public string GetShortPath(string path)
        {
            return FileUtilities.GetShortPath(path);
        }

        public string MakeValidFileName(string filename)
        {
            return FileUtilities.MakeValidFileName(filename);
        }

        /// <summary>
        /// The int result and the ref content both come straight from FileUtilities.ReadFile.
        /// </summary>
        public int ReadFile(string fileName, ref string content)
        {
            return FileUtilities.ReadFile(fileName, ref content);
        }

        public string[] SearchFolderByPattern(string path, string pattern, bool recursive)
        {
            return FileUtilities.SearchFolderByPattern(path, pattern, recursive);
        }

        public bool IsThereAnyFilesInDirectory(string path)
        {
            return FileUtilities.IsThereAnyFilesInDirectory(path);
        }

        public bool RemoveFoldersByPattern(string path, string pattern, bool recursive)
        {
            return FileUtilities.RemoveFoldersByPattern(path, pattern, recursive);
        }

        /// <summary>
        /// String members forward to StringUtilities.
        /// </summary>
        public String ConvertBoolStrToInt(String value)
        {
            return StringUtilities.ConvertBoolStrToInt(value);
        }

        public bool ConvertToBoolean(String value)
        {
            return StringUtilities.ConvertToBoolean(value);
        }

        public string GetNotLocalizedBooleanValue(string value, string falseValue, string trueValue)
        {
            return StringUtilities.GetNotLocalizedBooleanValue(value, falseValue, trueValue);
        }

        /// <summary>
        /// XmlDocObj is passed by ref so the helper can hand back a different document;
        /// XmlDocumentWrapper calls the same helper with a local copy of its field for that reason.
        /// </summary>
        public int loadDocumentFromUrl(ref XmlDocument XmlDocObj, string Url)
        {
            return XmlUtilities.loadDocumentFromUrl(ref XmlDocObj, Url);
        }

        public String GetNodeAttribute(XmlNode xmlNodeObj, String xPath, String sDefault)
        {
            return XmlUtilities.GetNodeAttribute(xmlNodeObj, xPath, sDefault);
        }

        /// <summary>
        /// sDefault defaults to an empty string here, while XmlDocumentWrapper.GetNodeChildText
        /// always passes its own value.
        /// </summary>
        public String GetNodeChildText(XmlNode xmlNodeObj, String xPath, String sDefault = "")
        {
            return XmlUtilities.GetNodeChildText(xmlNodeObj, xPath, sDefault);
        }

        /// <summary>
        /// overwrite defaults to true in this signature.
        /// </summary>
        public int WriteXmlStringToFile(string xmlContent, string filePath, Boolean overwrite = true)
        {
            return XmlUtilities.WriteXmlStringToFile(xmlContent, filePath, overwrite);
        }

        /// <summary>
        /// XmlDocumentWrapper.Save reaches the same helper directly, with its Reformating flag as
        /// Reformat.
        /// </summary>
        public int saveDocument(XmlDocument XmlDocObj, String Filename, Boolean Reformat)
        {
            return XmlUtilities.saveDocument(XmlDocObj, Filename, Reformat);
        }

        public XmlNodeList GetChildElement(XmlElement xmlNodeObj, String xPath)
        {
            return XmlUtilities.GetChildElement(xmlNodeObj, xPath);
        }

        public Boolean SetNodeAttribute(XmlNode xmlNodeObj, String xPath, string value)
        {
            return XmlUtilities.SetNodeAttribute(xmlNodeObj, xPath, value);
        }

        /// <summary>
        /// The int result is the one that XmlDocumentWrapper.SetNodeChildText also returns, and its
        /// xPath is applied from whatever node is given.
        /// </summary>
        public int SetNodeChildText(XmlNode xmlNodeObj, String xPath, String sValue)
        {
            return XmlUtilities.SetNodeChildText(xmlNodeObj, xPath, sValue);
        }

        public void RemoveChildren(XmlNode xmlNodeObj)
        {
            XmlUtilities.RemoveChildren(xmlNodeObj);
        }

        /// <summary>
        /// System and process members forward to SystemUtilities.
        /// </summary>
        public void Sleeps(int milliseconds)
        {
            SystemUtilities.Sleeps(milliseconds);
        }

        /// <summary>
        /// listOfProcess is filled through ref. ingoreProcesses defaults to an empty string and is
        /// passed as given.
        /// </summary>
        public int CheckForProcess(bool includeExternalProcess, bool includeEikonDM, ref string listOfProcess, string ingoreProcesses = "")
        {
            return SystemUtilities.CheckForProcess(includeExternalProcess, includeEikonDM, ref listOfProcess, ingoreProcesses);
        }

        public int KillEikonProcesses()
        {
            return SystemUtilities.KillEikonProcesses();
        }

        public int KillEikonProcessesAndExternal()
        {
            return SystemUtilities.KillEikonProcessesAndExternal();
        }

        public int KillOneProcess(String processName)
        {
            return SystemUtilities.KillOneProcess(processName);
        }

        public string GetComputerName()
        {
            return SystemUtilities.GetComputerName();
        }

        public bool IsRunningVista()
        {
            return SystemUtilities.IsRunningVista();
        }

        public bool IsCitrix()
        {
            return SystemUtilities.IsCitrix();
        }

        public bool SetFileAttributeForEveryone(String fileName)
        {
            return SystemUtilities.SetFileAttributeForEveryone(fileName);
        }

        public void Reboot()
        {
            SystemUtilities.Reboot();
        }

        /// <summary>
        /// listOfProcess is passed by ref, as in CheckForProcess.
        /// </summary>
        public int CheckForProcessEikon3x(bool includeExternalProcess, bool includeEikonDM, ref string listOfProcess)
        {
            return SystemUtilities.CheckForProcessEikon3x(includeExternalProcess, includeEikonDM, ref listOfProcess);
        }

        public int CompareVersion(string Version1, string Version2)
        {
            return SystemUtilities.CompareVersion(Version1, Version2);
        }

        public void StartProcess(string fileName, string arguments)
        {
            SystemUtilities.StartProcess(fileName, arguments);
        }

        public int ForceKillDependentProcesses()
        {
            return SystemUtilities.ForceKillDependentProcesses();
        }

        public int AppyRTPatch32(string OldDirectory, string RTFilePath)
        {
            return SystemUtilities.AppyRTPatch32(OldDirectory, RTFilePath);
        }

        public String AutoSelect3264Package()
        {
            return SystemUtilities.AutoSelect3264Package();
        }

        public int KillDacsProcess()
        {
            return SystemUtilities.KillDacsProcess();
        }

        public void SetToolWindowStyle(IntPtr windowHandle)
        {
            SystemUtilities.SetToolWindowStyle(windowHandle);
        }

        public bool IsServiceEnable(string servicename)
        {
            return SystemUtilities.IsServiceEnable(servicename);
        }

        public string GetFileVersion()
        {
            return SystemUtilities.GetFileVersion();
        }

        /// <summary>
        /// MSI members forward to MSIUtilities; passcommand defaults to an empty string.
        /// </summary>
        public bool msiUninstallProduct(string ProductGUID_or_MsiPath, string LogFile, string passcommand = "")
        {
            return MSIUtilities.msiUninstallProduct(ProductGUID_or_MsiPath, LogFile, passcommand);
        }

        /// <summary>
        /// action uses the enum nested in MSIUtilities, so callers need that type.
        /// </summary>
        public string GetDefaultMsiLogFilename(string filepath, MSIUtilities.MSIAction action)
        {
            return MSIUtilities.GetDefaultMsiLogFilename(filepath, action);
        }

        public bool ProductIsInstalled(string ProductGUID_or_MsiPath)
        {
            return MSIUtilities.ProductIsInstalled(ProductGUID_or_MsiPath);
        }

        public bool InstallProduct(string PackagePath, string logFile, string CommandToInstall, string UILevel, bool enableMsiLog)
        {
            return MSIUtilities.InstallProduct(PackagePath, logFile, CommandToInstall, UILevel, enableMsiLog);
        }

        /// <summary>
        /// theUIObject defaults to null and is passed on unchanged.
        /// </summary>
        public int AnalyseMsiLogStatus(bool msiStatus, string logFilepath, string failedMessageId, string successMessageId, IUIObject theUIObject = null)
        {
            return MSIUtilities.AnalyseMsiLogStatus(msiStatus, logFilepath, failedMessageId, successMessageId, theUIObject);
        }

        /// <summary>
        /// returnValue is passed by ref and holds whatever the helper leaves there, also when it
        /// returns false.
        /// </summary>
        public bool GetMSIProperty(string msiFile, string msiProperty, ref string returnValue)
        {
            return MSIUtilities.GetMSIProperty(msiFile, msiProperty, ref returnValue);
        }

        public bool GetMSISingleQueryResult(string msiFile, string queryString, ref string returnValue)
        {
            return MSIUtilities.GetMSISingleQueryResult(msiFile, queryString, ref returnValue);
        }

        public bool GetMSISingleLineQueryResult(string msiFile, string queryString, ref string returnValue, char[] separator)
        {
            return MSIUtilities.GetMSISingleLineQueryResult(msiFile, queryString, ref returnValue, separator);
        }

        public bool ProductIsInstalledFromUpgradeCode(string msiFile)
        {
            return MSIUtilities.ProductIsInstalledFromUpgradeCode(msiFile);
        }

        public string GetMsiProductInfo(string msiGUID, string msiProperty)
        {
            return MSIUtilities.GetMsiProductInfo(msiGUID, msiProperty);
        }

        public WindowsInstaller.MsiInstallState ReadExistingFeatureState(string productCode, string featureName)
        {
            return MSIUtilities.ReadExistingFeatureState(productCode, featureName);
        }

        /// <summary>
        /// transformPart receives its result through ref, next to the returned command string.
        /// </summary>
        public string RemoveTransformFromCommand(string command, ref string transformPart)
        {
            return MSIUtilities.RemoveTransformFromCommand(command, ref transformPart);
        }

        /// <summary>
        /// ProductCodes is passed by ref, so the helper may replace the list as well as fill it.
        /// </summary>
        public bool GetProductCodeFromUpgradeCode(string UpgradeCode, ref List<string> ProductCodes)
        {
            return MSIUtilities.GetProductCodeFromUpgradeCode(UpgradeCode, ref ProductCodes);
        }

        public string GetWindowsCacheTransformsLocation(string baselineProductCode, bool isPerMachine)
        {
            return MSIUtilities.GetWindowsCacheTransformsLocation(baselineProductCode, isPerMachine);
        }
    }
}
