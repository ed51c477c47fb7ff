/*
 * Base for commands that load a launcher assembly from disk, create a launcher object from it and
 * hand that object to a subclass's Run. Initialize must run first: it reads the key=value file
 * named by the "_launchconfig" argument into Configurations, deletes that file, and takes
 * LaunchPath, LaunchDirectory and LauncherType from it. Execute then checks that the file exists
 * and carries a valid embedded signature, loads it, instantiates LauncherType and calls Run.
 * Meanwhile an AssemblyResolve handler is hooked so that dependencies are found next to the
 * requesting assembly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.PInvokes;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Command
{
    public abstract class LaunchCommandBase : ICommand
    {
        private string _launchPath;

        private string _launcherType;

        /// <summary>
        /// Raw key/value pairs from the launch config file; a line without '=' is stored with a
        /// null value.
        /// </summary>
        public IDictionary<string, string> Configurations { get; private set; }

        public string LaunchPath
        {
            get
            {
                return _launchPath;
            }
        }

        public string LaunchDirectory { get; private set; }

        public string LauncherType
        {
            get
            {
                return _launcherType;
            }
        }

        public abstract string GetName();

        public abstract string GetHelp();

        public abstract string GetExample();

        public abstract string ExportToXML();

        protected LaunchCommandBase()
        {
            Configurations = new Dictionary<string, string>();
        }

        /// <summary>
        /// Receives the instance created from LauncherType; its return value becomes Execute's
        /// result.
        /// </summary>
        protected abstract int Run(object launcher);

        public int Exec(IEikonDM eikonDm)
        {
            return 0;
        }

        /// <summary>
        /// LaunchPath and LauncherType stay null unless this runs and the config file holds the
        /// keys "AssembyPath" and "LauncherName".
        /// </summary>
        public virtual void Initialize(IEikonDM theEikonDM)
        {
            var path = ObjectProvider.GetInstance<IPath>();
            ReadConfigIniFile();

            // Configurations parameters for Eikon launcher
            Configurations.TryGetValue("AssembyPath", out _launchPath); 
            LaunchDirectory = path.GetDirectoryName( LaunchPath );

            Configurations.TryGetValue("LauncherName", out _launcherType);
        }

        /// <summary>
        /// A missing file leaves Configurations empty. Each line is split on '=' and only the first
        /// two pieces are kept, so a=b=c gives key a and value b. A repeated key makes
        /// Dictionary.Add throw, and the exception leaves Initialize. The file is deleted after
        /// reading, so a later call finds nothing.
        /// </summary>
        private void ReadConfigIniFile()
        {
            var environmentInfo = ObjectProvider.GetInstance<IEnvironment>();
            var file = ObjectProvider.GetInstance<IFile>();

            string configIniPath = environmentInfo.GetArgument("_launchconfig");

            if ( !file.Exists( configIniPath ) )
            {
                // No configuration file is found
                return;
            }

            string[] lines = file.ReadAllLines( configIniPath );

            foreach (string line in lines)
            {
                string configKey, configValue;
                if (line.Contains("="))
                {
                    string[] split = line.Split('=');
                    configKey = split[0];
                    configValue = split[1];
                }
                else
                {
                    configKey = line;
                    configValue = null;
                }

                // Blank lines and lines starting with '=' give an empty key and are skipped.
                if (!String.IsNullOrEmpty(configKey))
                {
                    Configurations.Add(configKey, configValue);
                }
            }
            file.Delete(configIniPath);
        }

        /// <summary>
        /// Returns -2 if the file is missing, fails the signature check, cannot be loaded, or
        /// LauncherType cannot be instantiated; otherwise it returns whatever Run returns.
        /// </summary>
        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            int ret = -2;
            if (!ObjectProvider.GetInstance<IFile>().Exists(LaunchPath))
            {
                LogManager.GetLogger("").Error("{0} ( ) -> \"{1}\" file not found", MethodBase.GetCurrentMethod().Name, LaunchPath);
                return ret;
            }
            if (!ObjectProvider.GetInstance<INativeMethods>().VerifyEmbeddedSignature(LaunchPath))
            {
                LogManager.GetLogger("").Error("{0} ( ) -> \"{1}\" assembly is not trusted", MethodBase.GetCurrentMethod().Name, LaunchPath);
                return ret;
            }
            var assembly = ObjectProvider.GetInstance<IAssemblyTool>().LoadFile(LaunchPath);
            if (assembly == null)
            {
                LogManager.GetLogger("").Error("{0} ( ) -> \"{1}\" unable to load assembly", MethodBase.GetCurrentMethod().Name, LaunchPath);
                return ret;
            }
            var currentDomain = AppDomain.CurrentDomain;
            // Hooked before CreateInstanceOf, because creating the type can already require
            // dependent assemblies.
            currentDomain.AssemblyResolve += new ResolveEventHandler(this.currentDomain_AssemblyResolve);
            var runner = ObjectProvider.GetInstance<IAssemblyTool>().CreateInstanceOf(assembly, LauncherType);
            if (runner == null)
            {
                LogManager.GetLogger("").Error("{0} ( ) -> \"{1}\" unable to create instance", MethodBase.GetCurrentMethod().Name, LauncherType);
                return ret;
            }
            ret = Run(runner);
            // Removing a newly built delegate works because delegates compare equal when their
            // target and method match.
            currentDomain.AssemblyResolve -= new ResolveEventHandler(this.currentDomain_AssemblyResolve);
            LogManager.GetLogger("").Trace("{0} ( ) -> runner result ({1})", MethodBase.GetCurrentMethod().Name, ret);
            return ret;
        }

        private Assembly currentDomain_AssemblyResolve(Object sender, ResolveEventArgs args)
        {
            try
            {
                AssemblyName assemblyName = new AssemblyName(args.Name);

                var assemblyPath = this.LaunchDirectory;
                if (args.RequestingAssembly != null)
                {
                    assemblyPath = ObjectProvider.GetInstance<IPath>().GetDirectoryName(args.RequestingAssembly.Location);
                }

                string fullAssemblyPath;
                if (!IsAssemblyExists(assemblyPath, assemblyName.Name, out fullAssemblyPath))
                {
                    return null;
                }

                return ObjectProvider.GetInstance<IAssemblyTool>().LoadFile(fullAssemblyPath);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Tries .dll before .exe; fullAssemblyPath stays null when neither file exists.
        /// </summary>
        private bool IsAssemblyExists(string assemblyPath, string assemblyName, out string fullAssemblyPath)
        {
            fullAssemblyPath = null;

            string tmpAssemblyPath =
                ObjectProvider.GetInstance<IPath>().Combine(assemblyPath, assemblyName + ".dll");
            if (ObjectProvider.GetInstance<IFile>().Exists(tmpAssemblyPath))
            {
                fullAssemblyPath = tmpAssemblyPath;
                return true;
            }

            tmpAssemblyPath =
            ObjectProvider.GetInstance<IPath>().Combine(assemblyPath, assemblyName + ".exe");

            if (ObjectProvider.GetInstance<IFile>().Exists(tmpAssemblyPath))
            {
                fullAssemblyPath = tmpAssemblyPath;
                return true;
            }
            return false;
        }

    }
}
