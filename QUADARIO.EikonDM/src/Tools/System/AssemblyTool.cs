/*
 * Wraps reflection and AppDomain calls behind IAssemblyTool. Any exception becomes a null result,
 * or an empty string for an assembly location, so callers check the return value instead of
 * catching.
 */
using System;
using System.Reflection;

namespace QUADARIO.EikonDM.Tools.System
{
    internal class AssemblyTool :IAssemblyTool
    {
        public Assembly GetExecutingAssembly()
        {
            try
            {
                return Assembly.GetExecutingAssembly();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public string GetAssemblyLocation(Assembly assembly)
        {
            try
            {
                return assembly.Location;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public Assembly[] GetAssemblies()
        {
            try
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public Assembly LoadFile(string assemblyPath)
        {
            try
            {
                return Assembly.LoadFile(assemblyPath);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public Assembly GetEntryAssembly()
        {
            try
            {
                return Assembly.GetEntryAssembly();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null when the type name is not found, because the null type makes CreateInstance
        /// throw. It also returns null when the type has no public parameterless constructor or its
        /// constructor throws.
        /// </summary>
        public object CreateInstanceOf(Assembly assembly, string typeName)
        {
            try
            {
                Type type = assembly.GetType(typeName);
                return global::System.Activator.CreateInstance(type);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
