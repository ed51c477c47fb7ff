/*
 * Finds assemblies the runtime cannot locate on its own. A static list of AssemblyConfig entries,
 * keyed by simple name, is filled from an embedded default XML and optionally a local XML file. A
 * failed load is resolved to the entry's default file, or to its cached copy when that copy has a
 * higher file version. AddDataFromEikonLibrary fills cache paths from the agent client's component
 * list, and SaveConfiguration writes the list back and prunes cache folders.
 * InitializeAssemblyResolver must run first; the list and IsModified are shared by all methods.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using AppLibAgentClient;
using System.Xml;
using QUADARIO.EikonDM.Utils;

namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// Name is compared case-sensitively with an assembly's simple name. Paths may be relative to
    /// the executable folder and may name either a folder or the file itself; GetFullAssemblyPath
    /// appends Filename when it is missing.
    /// </summary>
    public class AssemblyConfig
    {
        public string Name;
        public string Filename;
        public string DefaultPath;
        public string CachePath;
    }

    /// <summary>
    /// Turns exceptions from the agent client into RESULT_ERROR with a null out value. Construction
    /// itself is not guarded here; AddDataFromEikonLibrary catches that.
    /// </summary>
    public class AppLibAgentClientWrapper
    {
        private readonly CoAppLibAgentClient _theAgent;
        public AppLibAgentClientWrapper()
        {
            _theAgent = new CoAppLibAgentClientClass();
        }
        /// <summary>
        /// On an exception the result stays RESULT_ERROR and components is null. Callers test
        /// components rather than the result code.
        /// </summary>
        public AppLibAgentClient.ResultType GetComponentListSync(AppLibAgentClient.ComponentType componentType, out CoComponent[] components)
        {
            AppLibAgentClient.ResultType theResult = AppLibAgentClient.ResultType.RESULT_ERROR;
            try
            {
                theResult = _theAgent.GetComponentListSync(componentType, out components);
            }
            catch (Exception)
            {
                components = null;
            }
            return theResult;
        }
        /// <summary>
        /// component starts as null and is set back to null on failure, so callers can check it
        /// regardless of the result code.
        /// </summary>
        public AppLibAgentClient.ResultType GetComponentSync(string name, out CoComponent component)
        {
            AppLibAgentClient.ResultType theResult = AppLibAgentClient.ResultType.RESULT_ERROR;
            component = null;
            try
            {
                theResult = _theAgent.GetComponentSync(name, ref component);
            }
            catch (Exception)
            {
                theResult = AppLibAgentClient.ResultType.RESULT_ERROR;
                component = null;
            }
            return theResult;
        }
    }

    /// <summary>
    /// AssemblyResolver use local configuration (in current executable installation folder, app.config) 
    /// and agent configuration (in AppData folder) to figure out assembliy path to load.
    /// If assembly version in local configuration is below the one in agent, last one will be configured to be load,
    /// if result is true, local configuration will be update internally.
    /// </summary>
    public static class AssemblyResolver
    {
        // Prerequisite assemblies list, configured from default values and local configuration file.
        // must be maintained manually here, keep sync with file EikonDMAssemblyConfiguration.xml in ResourcesXML folder.
        private static List<AssemblyConfig> AssemblyConfigurationList = new List<AssemblyConfig>();

        /// <summary>
        /// The base for every relative path in this class, taken once from the entry assembly's
        /// location.
        /// </summary>
        public static readonly string CurrentProcessBaseDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

        /// <summary>
        /// When useFromDefault is true the local file is ignored and only the embedded defaults are
        /// used. The list is filled before the handler is attached, so the first resolve request
        /// already sees it.
        /// </summary>
        public static void InitializeAssemblyResolver(string configurationPath, bool useFromDefault)
        {
            _useFromDefault = useFromDefault;
            // read from local setting file, if not existing, use hard coding local setting
            CheckLocalAssemblyResolverConfig(configurationPath);

            // this will be called before default director lookup...
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolveEvent;
        }

        /// <summary>
        /// Set only by InitializeAssemblyResolver and read by CheckLocalAssemblyResolverConfig.
        /// </summary>
        private static bool _useFromDefault = false;

        /// <summary>
        /// While null, IsValidCachedAssembly accepts every cached copy.
        /// </summary>
        private static IAssemblyValidator _validator;

        /// <summary>
        /// From now on a cached copy is loaded only when the validator knows its file under the
        /// requested assembly name.
        /// </summary>
        internal static void SetValidator(IAssemblyValidator validator)
        {
            _validator = validator;
        }

        /// <summary>
        /// Registers (or replaces) where an assembly is found by name; used by the system test
        /// to load its group assemblies.
        /// </summary>
        public static void AddDefaultAssemblyPath(string name, string fullPath)
        {
            // CachePath is left empty, so GetAssemblyPath always returns this full path for the
            // name. An existing entry with the same name keeps its position.
            AssemblyConfig assemblyConfig = new AssemblyConfig()
            {
                Name = name,
                Filename = Path.GetFileName(fullPath),
                DefaultPath = fullPath,
                CachePath = string.Empty
            };
            int index = AssemblyConfigurationList.FindIndex(a => a.Name == name);
            if (index >= 0)
            {
                AssemblyConfigurationList[index] = assemblyConfig;
            }
            else
            {
                AssemblyConfigurationList.Add(assemblyConfig);
            }
        }

        /// <summary>
        /// this mechanism applies after version 9.0
        /// </summary>
        private static void CheckLocalAssemblyResolverConfig(string configurationPath)
        {
            // An empty path resolves to the executable folder itself. File.Exists is false for a
            // directory, so that case falls through to the defaults.
            if (!Path.IsPathRooted(configurationPath))
            {
                configurationPath = Path.GetFullPath(Path.Combine(CurrentProcessBaseDirectory, configurationPath));
            }
           
            // first priority, load hard coding configuration
            try
            {
                // If the resource is missing, GetManifestResourceStream returns null and the
                // StreamReader constructor throws. That exception is caught and the list stays as
                // it was.
                XmlDocument defaultDoc = new XmlDocument();
                using (StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("QUADARIO.EikonDM.Configuration.ResourcesXML.EikonDMAssemblyConfiguration.xml")))
                {                    
                    defaultDoc.LoadXml(sr.ReadToEnd());
                    LoadLocalConfigFromXmlDoc(defaultDoc);
                    // Setting IsModified here means SaveConfiguration writes the file whenever the
                    // defaults loaded, even if the agent added nothing.
                    IsModified = true;
                }             
            }
            catch(Exception)
            {

            }


            // second priority, load from local config file
            if (File.Exists(configurationPath) && _useFromDefault == false)
            {
                // Entries in the local file replace defaults with the same Name, and other
                // defaults stay.
                LoadLocalConfig(configurationPath);
            }
            else
            // reset local config by default configuration
            {
                try
                {
                    // Reloading the embedded defaults replaces each entry by name with its default
                    // values, discarding nothing else already in the list.
                    XmlDocument defaultDoc = new XmlDocument();
                    using (StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("QUADARIO.EikonDM.Configuration.ResourcesXML.EikonDMAssemblyConfiguration.xml")))
                    {                    
                        defaultDoc.LoadXml(sr.ReadToEnd());
                        LoadLocalConfigFromXmlDoc(defaultDoc);
                    }
                }
                catch (Exception)
                {

                }
            } 
        }

        internal static void LoadLocalConfig(string fullPath)
        {
            // Any read or parse error is ignored and the list is left unchanged.
            try
            {
                XmlDocument localDoc = new XmlDocument();
                localDoc.Load(fullPath);
                LoadLocalConfigFromXmlDoc(localDoc);
            }
            catch(Exception)
            {

            }
        }
        

        internal static void LoadLocalConfigFromXmlDoc(XmlDocument configDoc)
        {
            try
            {
                // "//Assembly" matches Assembly elements at any depth, in document order.
                XmlNodeList nodeList = configDoc.SelectNodes("//Assembly");
                if (nodeList == null)
                {
                    return;
                }
                for (int i = 0; i < nodeList.Count; i++)
                {
                    XmlNode node = nodeList[i];
                    if (node != null)
                    {
                        XmlNode nameNode = node.SelectSingleNode("Name");
                        XmlNode filenameNode = node.SelectSingleNode("Filename");
                        XmlNode defaultPathNode = node.SelectSingleNode("DefaultPath");
                        XmlNode cachePathNode = node.SelectSingleNode("CachePath");
                        // Elements without a Name child are skipped. Missing Filename, DefaultPath
                        // or CachePath children become empty strings.
                        if (nameNode != null)
                        {
                            AssemblyConfig assemblyConfig = new AssemblyConfig()
                            {
                                Name = nameNode.InnerText,
                                Filename = (filenameNode != null) ? filenameNode.InnerText : string.Empty,
                                DefaultPath = (defaultPathNode != null) ? defaultPathNode.InnerText : string.Empty,
                                CachePath = (cachePathNode != null) ? cachePathNode.InnerText : string.Empty
                            };
                            // check if duplicate
                            int index = AssemblyConfigurationList.FindIndex(
                                a => a.Name == assemblyConfig.Name);
                            // A later element with the same Name overwrites the earlier one in
                            // place, so the last occurrence wins. If an exception stops the loop,
                            // the entries already applied remain.
                            if (index >= 0)
                            {
                                AssemblyConfigurationList[index] = assemblyConfig;
                            }
                            else
                            {
                                AssemblyConfigurationList.Add(assemblyConfig);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        internal static Assembly OnAssemblyResolveEvent(object sender, ResolveEventArgs args)
        {
            AssemblyName assemblyName = new AssemblyName(args.Name);
            string name = assemblyName.Name;
            string path = GetAssemblyPath(name);

            if (string.IsNullOrWhiteSpace(path))
            {
                // Returning null lets other handlers try, or the load fails as usual.
                return null;
            }

            // An assembly with this simple name already in the domain is returned instead of
            // loading another copy from path.
            Assembly assembly = FindLoadedAssembly((AppDomain)sender, name);
            if (null != assembly)
            {
                return assembly;
            }

            try
            {
                // avoid load twice when there are desktop agents and web agents            
                AddEnvironmentPath();
                // The executable folder is added to PATH first, because the Windows loader
                // searches PATH for native DLLs. Any load failure returns null.
                assembly = Assembly.LoadFile(path);
                return assembly;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first assembly in the domain whose simple name matches exactly,
        /// case-sensitively.
        /// </summary>
        private static Assembly FindLoadedAssembly(AppDomain domain, string name)
        {
            foreach (Assembly assembly in domain.GetAssemblies())
            {
                if (assembly.GetName().Name.Equals(name))
                {
                    return assembly;
                }
            }
            return null;
        }

        public static string GetFullPath(string relativePath)
        {
            // Example: base C:\App\bin with "..\lib\a.dll" gives C:\App\lib\a.dll. A rooted
            // argument is returned normalized, ignoring the base.
            return Path.GetFullPath(Path.Combine(CurrentProcessBaseDirectory, relativePath));
        }

        /// <summary>
        /// Returns an empty string when the name is unknown. Otherwise it returns the default path,
        /// unless every test on the cached copy passes.
        /// </summary>
        private static string GetAssemblyPath(string name)
        {
            try
            {
                int index = AssemblyConfigurationList.FindIndex(a => a.Name == name);
                if (index >= 0)
                {
                    AssemblyConfig assemblyConfig = AssemblyConfigurationList[index];

                    string cachePath = GetFullAssemblyPath(assemblyConfig.CachePath,
                        assemblyConfig.Filename);
                    string defaultPath = GetFullAssemblyPath(assemblyConfig.DefaultPath,
                        assemblyConfig.Filename);

                    string result = defaultPath;
                    // A missing cache file, including an empty CachePath, keeps the default path.
                    if (File.Exists(cachePath))
                    {
                        #region get file version and check
                        try
                        {
                            string cachedFileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(cachePath).FileVersion;
                            string defaultFileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(defaultPath).FileVersion;

                            Version cachedVersion = new System.Version(cachedFileVersion);
                            Version defaultVersion = new System.Version(defaultFileVersion);
                            if (cachedVersion > defaultVersion)
                            {
                                // GetAssemblyName throws for a file that is not a managed
                                // assembly, which also keeps the default.
                                AssemblyName assemblyName = AssemblyName.GetAssemblyName(cachePath);
                                if (string.IsNullOrEmpty(assemblyName.Name) == false && IsValidCachedAssembly(cachePath, name))
                                {
                                    result = cachePath;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // some exception occur, use default path
                        }
                        #endregion
                    }
                    return result;
                }
            }
            catch (Exception)
            {

            }
            return string.Empty;
        }

        private static bool IsValidCachedAssembly(string path, string name)
        {
            if (_validator == null)
            {
                return true;
            }
            // The cached copy is accepted only when the validator reports info for it whose Name
            // equals the requested name, case-sensitively.
            AssemblyInfo info = _validator.GetTargetAssemblyInfo(path);
            return info != null && info.Name == name;
        }

        public static string GetFullAssemblyPath(string path, string assemblyFilename)
        {
            // Null or whitespace input is returned unchanged, so an empty configured path stays
            // empty.
            if (string.IsNullOrWhiteSpace(path))
            {
                return path;
            }
            if (!Path.IsPathRooted(path))
            {
                path = Path.GetFullPath(Path.Combine(CurrentProcessBaseDirectory, path));
            }

            // check if path contains filename
            if (!path.Contains(assemblyFilename))
            {
                path = Path.Combine(path, assemblyFilename);
            }
            return path;
        }

        public static int AddDataFromEikonLibrary()
        {
            // Returns 1 when the list is empty or when an exception escapes the main block.
            // Otherwise it returns 0, even if the agent reported no components.
            int result = 1;
            if (AssemblyConfigurationList.Count > 0)
            {
                try
                {
                    // add data from agent
                    AppLibAgentClientWrapper appLibAgentClientWrapper = new AppLibAgentClientWrapper();
                    CoComponent[] components;
                    
                    // The loop below runs whenever components is non-null and non-empty;
                    // returnResult from this call is not tested.
                    ResultType returnResult = appLibAgentClientWrapper.GetComponentListSync(ComponentType.ALL_COMPONENTS, out components);
                    if (components != null && components.Length > 0)
                    {
                        for (int i = 0; i < AssemblyConfigurationList.Count; i++)
                        {
                            int index =
                                Array.FindIndex<CoComponent>(components, component => component.Name == AssemblyConfigurationList[i].Name);
                            if (index >= 0)
                            {
                                string version = components[index].Version;
                                if (!string.IsNullOrWhiteSpace(version))
                                {
                                    try
                                    {
                                        string defaultPath = GetFullAssemblyPath(AssemblyConfigurationList[i].DefaultPath,
                                            AssemblyConfigurationList[i].Filename);
                                        string defaultVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(defaultPath).FileVersion;
                                        Version cachedVersion = new System.Version(version);
                                        Version defaultVersionInfo = new System.Version(defaultVersion);
                                        if (cachedVersion > defaultVersionInfo)
                                        {
                                            returnResult = appLibAgentClientWrapper.GetComponentSync(AssemblyConfigurationList[i].Name, out CoComponent cachedComponent);
                                            if (returnResult == ResultType.RESULT_OK &&
                                                cachedComponent != null &&
                                                cachedComponent.Name == AssemblyConfigurationList[i].Name &&
                                                !string.IsNullOrWhiteSpace(cachedComponent.Path))
                                            {
                                                AssemblyConfigurationList[i].CachePath = cachedComponent.Path;
                                                IsModified = true;
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // some exception occur when get file version, use default path
                                    }

                                }
                            }
                        }
                    }

                    result = 0;

                }
                catch (Exception)
                {
                    // retryCount is static and never reset, so a process makes at most three
                    // attempts in total. The outer call still returns 1, whatever the retry
                    // returns.
                    if (++retryCount < maxRetryCount)
                    {
                        AddDataFromEikonLibrary();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Set by the embedded default load and by agent updates, and never cleared here;
        /// SaveConfiguration writes only while it is true or when forced.
        /// </summary>
        public static bool IsModified = false;

        private static int retryCount = 0;

        private static int maxRetryCount = 3;

        public static int SaveConfiguration(string path)
        {
            // Writes only when something has changed.
            return SaveConfiguration(path, false);
        }

        /// <summary>
        /// force writes the file even when nothing changed since it was loaded (e.g. after an
        /// install moved the platform folder).
        /// </summary>
        public static int SaveConfiguration(string path, bool force)
        {
            // Returns -1 when the list is empty, when nothing is modified and force is false, or
            // when building or saving the XML fails; returns 0 on success.
            int result = -1;
            if (AssemblyConfigurationList.Count <= 0 || (IsModified == false && !force))
            {
                return result;
            }

            // Values are concatenated without escaping. A value containing '&' or '<' makes
            // LoadXml throw, the catch returns -1, and nothing is written. The output uses the
            // same element layout that LoadLocalConfigFromXmlDoc reads.
            string xmlContent = @"<?xml version=""1.0"" encoding=""utf-8""?><Assemblies>";

            foreach (AssemblyConfig assemblyConfig in AssemblyConfigurationList)
            {
                string xmlDetail = @"<Assembly>";
                xmlDetail += @"<Name>" + assemblyConfig.Name + "</Name>";
                xmlDetail += @"<Filename>" + assemblyConfig.Filename + "</Filename>";
                xmlDetail += @"<DefaultPath>" + assemblyConfig.DefaultPath + "</DefaultPath>";
                xmlDetail += @"<CachePath>" + assemblyConfig.CachePath + "</CachePath>";
                xmlDetail += "</Assembly>";

                xmlContent += xmlDetail;
            }
            xmlContent += "</Assemblies>";

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlContent);
                doc.Save(path);

                result = 0;

                // Manage eikon dm asm configuration 
                ManageEikonDMAssemblyConfiguration(EikonDMUtilities.GetParentFolder(EikonDMUtilities.GetParentFolder(path)));
            }
            catch (Exception)
            {
            }

            return result;
        }

        public static void AddEnvironmentPath()
        {
            string path = Environment.GetEnvironmentVariable("path");
            string location = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            // The substring test keeps repeated resolve events from appending the folder again.
            // The change applies to this process's environment only.
            if (!string.IsNullOrEmpty(path) && !path.Contains(location))
            {
                Environment.SetEnvironmentVariable("path", path + ";" + location);
            }
        }

        /// <summary>
        /// Deletes each top-level subfolder of localCacheFolder whose name is not the Name
        /// attribute of a Folder listed for any version in InstalledVersions. Nothing is deleted
        /// when neither root XML exists.
        /// </summary>
        public static void ManageEikonDMAssemblyConfiguration(string localCacheFolder)
        {
            try
            {

                // read Installed Version from /Product/InstalledVersion  xml                           
                string rootXMLBasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Minerex Calleria");
                rootXMLBasePath = Path.Combine(rootXMLBasePath, "Eikon Data");
                string rootXMLPath = Path.Combine(rootXMLBasePath, "EikonRoot.xml");

                string rootXMLBasePathForInstaller = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria");
                rootXMLBasePathForInstaller = Path.Combine(rootXMLBasePathForInstaller, "Eikon Data");
                string rootXMLPathForInstaller = Path.Combine(rootXMLBasePathForInstaller, "EikonRoot.xml");

                string rootXMLPathToUse = string.Empty;

                if (File.Exists(rootXMLPath))
                    rootXMLPathToUse = rootXMLPath;
                else if (File.Exists(rootXMLPathForInstaller))
                    rootXMLPathToUse = rootXMLPathForInstaller;

                if (!(string.IsNullOrWhiteSpace(rootXMLPathToUse)) && (File.Exists(rootXMLPathToUse)))
                {
                    string installedVersion = EikonDMUtilities.ReadFromXML(rootXMLPathToUse, "Product/InstalledVersions");
                    // Example: "4.0,4.1" whose Folder entries are named v40 and v41 keeps those
                    // two folders and deletes a folder v39 recursively. The split does not trim,
                    // so " 4.1" would match no Version attribute.
                    string[] installedVersionInArray = installedVersion.Split(new Char[] { ',' });

                    // To get associated folder name from version
                    System.Xml.XmlDocument eikonRootXML = new System.Xml.XmlDocument();
                    eikonRootXML.Load(rootXMLPathToUse);

                    // A missing cache folder throws here, and the outer catch ends pruning
                    // silently.
                    IEnumerable<string> subDirectories
                         = Directory.EnumerateDirectories(localCacheFolder, "*", SearchOption.TopDirectoryOnly);
                   
                    foreach (string folderPath in subDirectories)
                    {
                         string directoryName = Path.GetFileName(folderPath);

                         if (!(Array.Exists<string>(installedVersionInArray,
                             element => EikonDMUtilities.GetNodeAttribute(eikonRootXML.DocumentElement.SelectSingleNode("/Product/Folders/Folder[@Version='" + element + "']"), "Name", "") == directoryName)))
                         {
                             // A failure to delete one folder, such as a locked file, is ignored
                             // and the loop continues with the next.
                             try
                             {
                                 //delete the folder recursively
                                 Directory.Delete(Path.Combine(localCacheFolder, directoryName), true);
                             }
                             catch (Exception)
                             {

                             }
                         }
                     }
                }
            }
            catch (Exception)
            {
            }
        }
    }

}
