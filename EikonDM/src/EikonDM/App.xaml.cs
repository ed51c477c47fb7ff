/*
 * Starts the process. It splits the command line into tokens, skipping spaces inside double
 * quotes, and works out where the per-version assembly configuration file lives from a root XML
 * file in the machine or user application-data folder. It registers the assembly resolver with
 * that path before doing anything else. For an automatic silent update check, it connects to the
 * platform under a named mutex, merges agent component data into the assembly configuration and
 * saves it. It then runs the main starter, disconnects if connected, ends the dump wrapper and
 * shuts down with the starter's result.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QUADARIO.EikonDM.Utils;
using QUADARIO.EikonDM.Utilities;
using System.IO;
using System.Reflection;
using System.Xml;
using QUADARIO.EikonDMEXE;
using System.Threading;
using System.Windows.Interop;

namespace QUADARIO.EikonDM
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Stays null when the command line yields one token or none. Otherwise it holds the tokens
        /// without the leading program token and with an sso setting always present.
        /// GetAssemblyConfigFilePath reads it, so it must be filled first.
        /// </summary>
        string[] commands = null;
        /// <summary>
        /// The order here matters: dump wrapper init, tokenizing, resolver setup, the optional
        /// sign-on, Start, sign-off, then shutdown.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Maintaining non-static state")]
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        private void Application_Startup(object sender, StartupEventArgs e)
        { 
            int returnResult = 0; 

            // Paired with CpDumpWrapper.Term just before shutdown.
            CpDumpWrapper.Init(Assembly.GetEntryAssembly().Location, Environment.CommandLine);

            // ignore EikonDM if there is any.
            List<string> commandList = Regex.Replace(Environment.CommandLine, @"[ ]+(?=([^\""]*\""[^\""]*\"")*[^\""]*$)", ";EDM;", RegexOptions.Compiled).Split(new string[] { ";EDM;" },StringSplitOptions.RemoveEmptyEntries).ToList();
            
            // The regex above replaces each run of spaces that has an even number of double quotes
            // after it (so it lies outside quotes) with a marker, then splits on the marker. For
            // prog.exe _sso=0 "_envVarFilePath=C:\a b.txt" this gives three tokens, with the
            // quotes kept.
            if (commandList.Count > 1)
            {
                // The first token is removed only if it contains this text, in any case. Otherwise
                // it stays in the array passed to the RDMC calls.
                if (commandList.First().IndexOf(@"EikonDM", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    commandList.RemoveAt(0);
                }

                // List.Contains is exact and case-sensitive, so a token "_SSO=0" does not count
                // here and "_sso=1" is still appended.
                if (!(commandList.Contains("_sso=0") || commandList.Contains("_sso=1")))
                {
                    commandList.Add("_sso=1");
                }
                commands = commandList.ToArray();
            }

            // Must run after commands is set, because it reads the _envVarFilePath token from it.
            string assemblyConfigFilePath = GetAssemblyConfigFilePath();

            bool deleteFileIfNotExist = true;

            // Example: a non-empty path with no _execute=UNINSTALL gives false, so a saved local
            // file is honoured. An empty path, or an uninstall run, gives true, so the resolver
            // uses only its embedded defaults.
            if ((!string.IsNullOrEmpty(assemblyConfigFilePath) && (Environment.CommandLine.IndexOf("_execute=UNINSTALL", StringComparison.OrdinalIgnoreCase) < 0)))
            {
                deleteFileIfNotExist = false;
            }   

            AssemblyResolver.InitializeAssemblyResolver(assemblyConfigFilePath, deleteFileIfNotExist);

            // These statics on RDMC are set before the local copies below read them.
            if (Environment.CommandLine.IndexOf(@"_silentMode=1", StringComparison.OrdinalIgnoreCase) > 0)
            {
                QUADARIO.EikonDMEXE.RDMC.IsSilentMode = true;
            }

            if (Environment.CommandLine.IndexOf(@"_sso=0", StringComparison.OrdinalIgnoreCase) > 0)
            {
                QUADARIO.EikonDMEXE.RDMC.IsSignOnRequired = false;
            }

            var isSilentMode = QUADARIO.EikonDMEXE.RDMC.IsSilentMode;

            var isSignOnRequired = QUADARIO.EikonDMEXE.RDMC.IsSignOnRequired;

            // "_execute=CHECKUPDATE" also matches inside "_execute=CHECKUPDATEMANUAL", hence the
            // second test to exclude the manual form.
            var isCheckUpdateOperation = (Environment.CommandLine.IndexOf(@"_execute=CHECKUPDATE", StringComparison.OrdinalIgnoreCase) > 0)
                                         && (Environment.CommandLine.IndexOf(@"_execute=CHECKUPDATEMANUAL", StringComparison.OrdinalIgnoreCase) < 0); // only automatic check, dont need to sign at all

            if (isSignOnRequired == true)
            {
                if (isSilentMode){                    
                    if(isCheckUpdateOperation)
                    {
                        bool createdNew;
                        // The mutex is requested with initial ownership. createdNew is true only
                        // when no other process has a mutex of this name open, so concurrent
                        // silent checkers skip sign-on and go straight to Start.
                        Mutex instanceCheckerMutex = new Mutex(true, "{0EE80458-63BF-4583-9175-B2DD189CE1E7}", out createdNew);
                        try
                        {
                            if (createdNew == true)
                            {
                                // commands may be null here; RDMC then passes an empty command
                                // line.
                                returnResult = QUADARIO.EikonDMEXE.RDMC.ConnectToPlatform(commands);
                                if (returnResult == 0)
                                {
                                    // IsSignedOn triggers DisconnectFromPlatform after Start. The
                                    // merge and the save use the configuration path computed
                                    // above; the save writes only if the list is non-empty and
                                    // IsModified is set.
                                    QUADARIO.EikonDMEXE.RDMC.IsSignedOn = true;

                                    // Add data from eikon library
                                    AssemblyResolver.AddDataFromEikonLibrary();
                                    AssemblyResolver.SaveConfiguration(assemblyConfigFilePath);
                                }
                            }
                        }
                        finally
                        {
                            // Closing the handle ends this process's hold on the name, so a later
                            // process can again get createdNew true.
                            if (instanceCheckerMutex != null)
                                 instanceCheckerMutex.Dispose();
                        }

                    }
                }
            }       
            // Start runs whether or not sign-on happened. Its value replaces any connect result
            // and becomes the exit code passed to Termninate.
            returnResult = EikonDMMain.Instance.Start();
            if (QUADARIO.EikonDMEXE.RDMC.IsSignedOn)
            {
                QUADARIO.EikonDMEXE.RDMC.DisconnectFromPlatform(commands);
            }
            CpDumpWrapper.Term();

          
            Termninate(returnResult);
        }


        /// <summary>
        /// Get the runPath for application to get folder 
        /// </summary>
        /// <returns></returns>
        private string GetAssemblyConfigFilePath()
        {
            // Stays empty unless a version key is found and its folder exists or can be created.
            // The result then has the form <app
            // folder>\EikonDM\<key>\EikonDMAssemblyConfiguration.xml.
            string assemblyConfigFilePath = string.Empty;

            // Check installation folder
            string envFilePath = @"";
            string[] argFileSplit;
            if (commands != null)
            {
                // SingleOrDefault throws InvalidOperationException if two tokens contain this
                // text.
                string argFile = commands.SingleOrDefault(x => x.Contains(@"_envVarFilePath"));
                if (argFile != null)
                {
                    // The limit of 2 keeps later '=' signs in the value. For the token
                    // "_envVarFilePath=C:\a b.txt" (quotes included) the second part is C:\a
                    // b.txt" and Trim removes the trailing quote.
                    argFileSplit = argFile.Split(new string[] { "=" }, 2, StringSplitOptions.None);
                    if (argFileSplit.Length == 2)
                    {
                        envFilePath = argFileSplit[1];
                        envFilePath = envFilePath.Trim('"');                                                  
                    }                    
                }
            }

            // The machine-wide root XML is preferred; the per-user one is used only when the first
            // is absent.
            string rootXMLBasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Minerex Calleria");
            rootXMLBasePath = Path.Combine(rootXMLBasePath, "Eikon Data");
            string rootXMLPath = Path.Combine(rootXMLBasePath, "EikonRoot.xml");

            string rootXMLBasePathForInstaller = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria");
            rootXMLBasePathForInstaller = Path.Combine(rootXMLBasePathForInstaller, "Eikon Data");
            string rootXMLPathForInstaller = Path.Combine(rootXMLBasePathForInstaller, "EikonRoot.xml");

            string productFolderPath = string.Empty;
            string appFolderPath = string.Empty;
            string currPath = string.Empty;
            string currentVersion = string.Empty;
            string key = string.Empty;
            string rootXMLPathToUse = string.Empty;


            if (File.Exists(rootXMLPath))
                rootXMLPathToUse = rootXMLPath;
            else if (File.Exists(rootXMLPathForInstaller))
                rootXMLPathToUse = rootXMLPathForInstaller;

            if (!(string.IsNullOrWhiteSpace(rootXMLPathToUse)))
		    {
                // EikonXMLLocation names a second XML file; AppTempFolder is read from it only if
                // that file exists.
                productFolderPath = EikonDMUtilities.ReadFromXML(rootXMLPathToUse, "Product/EikonXMLLocation");
                currentVersion = EikonDMUtilities.ReadFromXML(rootXMLPathToUse, "Product/CurrentVersion");
                // To get associated folder name from version
                try
                {
                    System.Xml.XmlDocument eikonRootXML = new System.Xml.XmlDocument();
                    eikonRootXML.Load(rootXMLPathToUse);
                    // Selects the Folder whose Version attribute equals CurrentVersion and takes
                    // its Name attribute as key. Any load or query error leaves key empty.
                    key = EikonDMUtilities.GetNodeAttribute(eikonRootXML.DocumentElement.SelectSingleNode("/Product/Folders/Folder[@Version='" + currentVersion + "']"), "Name", "");
                }
                catch (Exception) { }

                if (File.Exists(productFolderPath))
                {      

                appFolderPath = EikonDMUtilities.ReadFromXML(productFolderPath, "Product/AppTempFolder");                
                }
            }

            // Example: appFolderPath "%APPROOT%\Temp" with GetValue returning "D:\Data" for
            // APPROOT gives "D:\Data\Temp". Placeholders with no value are left as %NAME%, because
            // system variable expansion runs on this branch only if an exception occurs.
            if (!string.IsNullOrWhiteSpace(envFilePath))
            {
                try
                {
                    // Captures the text between % signs that contains no ']'.
                    IEnumerable<String> values = Regex.Matches(appFolderPath.Replace(System.Environment.NewLine, ""), @"\%([^]]*)\%").Cast<Match>()
                                       .Select(x => x.Groups[1].Value)
                                       .ToList();
                    for (int i = 0; i < values.Count(); i++)
                    {
                        string valueToSearch = values.ElementAt<string>(i);
                        currPath = EikonDMUtilities.GetValue(envFilePath, valueToSearch);
                        if (!string.IsNullOrWhiteSpace(currPath))
                        {
                            appFolderPath = appFolderPath.Replace("%" + valueToSearch + "%", currPath);
                        }                    
                    }
                }
                catch (Exception)
                {
                    appFolderPath = Environment.ExpandEnvironmentVariables(appFolderPath);
                }
            }
            else
            {
                appFolderPath = Environment.ExpandEnvironmentVariables(appFolderPath); 
            }

            // An empty key returns an empty path, which makes startup fall back to the embedded
            // defaults.
            if (!(string.IsNullOrEmpty(key)))
            {
                appFolderPath = Path.Combine(appFolderPath, Path.Combine("EikonDM", key));

                try
                {
                    if (!(Directory.Exists(appFolderPath)))
                    {
                        // A failure to create the folder, such as access denied, is swallowed and
                        // the returned path stays empty.
                        Directory.CreateDirectory(appFolderPath);
                    }
                    assemblyConfigFilePath = Path.Combine(appFolderPath, @"EikonDMAssemblyConfiguration.xml");
                }
                catch (Exception)
                { }
            
            }
            
            
            return assemblyConfigFilePath;
        }

        /// <summary>
        /// Shutdown(errorCode) makes errorCode the process exit code.
        /// </summary>
        private static void Termninate(int errorCode)
        {
            Application.Current.Shutdown(errorCode);
        }
    }
}
