/*
 * Forwards assembly-path registrations to a resolver type in another assembly, found by its
 * assembly-qualified name through reflection. Also offers helpers for paths under the entry
 * assembly's folder and for loading a type by assembly and type name. The resolver type and its
 * method are each looked up once, on first use, through Lazy fields. When the type cannot be
 * found, AddDefaultAssemblyPath does nothing.
 */
using System;
using System.IO;
using System.Reflection;

namespace QUADARIO.SystemTest.Utils
{
    public static class AssemblyLoader
    {
        public static readonly string CurrentProcessBaseDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);


        private const string ParentAssemblyResolverClassName = "QUADARIO.EikonDM.Utilities.AssemblyResolver, QUADARIO.EikonDM";
        private const string ParentAddDefaultAssemblyPathMethodName = "AddDefaultAssemblyPath";


        /// <summary>
        /// Type.GetType returns null rather than throwing when the type or its assembly is not
        /// found, so a null here turns the forwarding into a no-op.
        /// </summary>
        private static readonly Lazy<Type> _parentAssemblyResolverType = new Lazy<Type>(GetParentAssemblyResolverType);

        private static Type ParentAssemblyResolverType
        {
            get { return _parentAssemblyResolverType.Value; }
        }

        private static Type GetParentAssemblyResolverType()
        {
            try
            {
                return Type.GetType(ParentAssemblyResolverClassName);
            }
            catch (Exception)
            {
                throw new InvalidOperationException(string.Format("Cannot find parent assembly resolver [{0}]", ParentAssemblyResolverClassName));
            }
        }

        /// <summary>
        /// Lazy caches an exception thrown by its factory, so if the method lookup throws once,
        /// every later access rethrows it.
        /// </summary>
        private static readonly Lazy<MethodInfo> _addDefaultAssemblyPathMethod = new Lazy<MethodInfo>(GetParentAddDefaultAssemblyPathMethod);

        private static MethodInfo ParentAddDefaultAssemblyPathMethod
        {
            get { return _addDefaultAssemblyPathMethod.Value; }
        }

        private static MethodInfo GetParentAddDefaultAssemblyPathMethod()
        {
            if (null == ParentAssemblyResolverType) return null;
            try
            {
                return ParentAssemblyResolverType.GetMethod(ParentAddDefaultAssemblyPathMethodName, new[] {typeof (string), typeof (string)});
            }
            catch (Exception)
            {
                throw new InvalidOperationException("Cannot find parent AddDefaultAssemblyPath().");
            }
        }

        public static void AddDefaultAssemblyPath(string name, string fullPath)
        {
            if (null == ParentAddDefaultAssemblyPathMethod) return;
            // The target method is static, so Invoke gets a null instance and the two strings in
            // declared order.
            ParentAddDefaultAssemblyPathMethod.Invoke(null, new object[] {name, fullPath});
        }

        public static string GetFullPath(string relativePath)
        {
            return Path.Combine(CurrentProcessBaseDirectory, relativePath);
        }

        public static Type GetType(string assemblyName, string typeName)
        {
            // Puts the type first: GetType("MyLib", "MyLib.Foo") looks up "MyLib.Foo, MyLib" and
            // returns null if it is absent.
            return Type.GetType(string.Format("{1}, {0}", assemblyName, typeName));
        }
    }
}
