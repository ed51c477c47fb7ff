using System.Reflection;

namespace QUADARIO.EikonDM.Tools.System
{
    #region IAssemblyTool Interface
    /// <summary>
    /// Abstraction layer for .NET Assembly
    /// </summary>
    interface IAssemblyTool
    {
        /// <summary>
        /// get the assembly of current application
        /// </summary>
        /// <returns></returns>
        Assembly GetExecutingAssembly();

        /// <summary>
        /// Get assembly full location
        /// </summary>
        /// <param name="assembly">Assembly object that contain the location information</param>
        /// <returns></returns>
        string GetAssemblyLocation(Assembly assembly);

        /// <summary>
        /// Get a list of assemblies loaded from current domain app
        /// </summary>
        /// <returns></returns>
        Assembly[] GetAssemblies();
       
        /// <summary>
        /// Load assembly from file
        /// </summary>
        /// <param name="assemblyPath">Assembly full path</param>
        /// <returns></returns>
        Assembly LoadFile(string assemblyPath);

        /// <summary>
        /// Get Assembly object of the entry point
        /// </summary>
        /// <returns></returns>
        Assembly GetEntryAssembly();

        /// <summary>
        /// Create Instance as object from given assembly and type
        /// </summary>
        /// <param name="assembly">assembly name</param>
        /// <param name="typeName">type name</param>
        /// <returns></returns>
        object CreateInstanceOf(Assembly assembly, string typeName);
        
    }
    #endregion

}
