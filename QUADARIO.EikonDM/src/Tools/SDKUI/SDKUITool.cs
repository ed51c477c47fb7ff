/*
 * Loads the CyvaVio.Desktop.SDK.UI assembly from the folder of the executing assembly, unless a
 * matching version is already loaded. All file, path, version and assembly access goes through
 * interfaces from ObjectProvider. It returns true only when it actually loads the file. A missing
 * file, an already loaded match or any exception all give false.
 */
using System;
using System.Linq;
using System.Reflection;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Tools.SDKUI
{
    /// <summary>
    /// provides a SDK UI tool
    /// </summary>
    internal class SDKUITool : ISDKUITool
    {
        /// <summary>
        /// dynamically load SDK UI module
        /// </summary>
        /// <returns>true if dynamically load module is successfully</returns>
        public bool LoadSDKUI()
        {
            try
            {
                IPath pathTool = ObjectProvider.GetInstance<IPath>();
                IFile fileTool = ObjectProvider.GetInstance<IFile>();
                IFileVersionInfo versionTool = ObjectProvider.GetInstance<IFileVersionInfo>();
                IAssemblyTool assemblyTool = ObjectProvider.GetInstance<IAssemblyTool>();

                Assembly assembly = assemblyTool.GetExecutingAssembly();
                var sdkPath = pathTool.Combine(pathTool.GetDirectoryName(assemblyTool.GetAssemblyLocation(assembly)), "CyvaVio.Desktop.SDK.UI.dll");

                if (!fileTool.Exists(sdkPath))
                {
                    return false;
                }

                var sdkVersion = versionTool.GetVersionInfo(sdkPath);

                Assembly[] currentAssemblies = assemblyTool.GetAssemblies();

                Assembly sdkAssembly = currentAssemblies.FirstOrDefault(e =>
                {
                    return e.FullName.StartsWith("CyvaVio.Desktop.SDK.UI" + ", Version=" + sdkVersion.FileVersion);
                });

                if (sdkAssembly == null)
                {
                    assemblyTool.LoadFile(sdkPath);
                    return true;
                }

                // A matching assembly is already loaded, so nothing is loaded and false is
                // returned.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
