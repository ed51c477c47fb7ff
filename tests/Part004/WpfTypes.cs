using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace EikonDM.Tests.Part004
{
    /// <summary>
    /// Mono has no WPF, and the runtime cannot lay out the system test's classes whose fields are
    /// windows. For these tests only, the WPF base classes those fields name are made empty at
    /// run time, so the classes load; no window is ever created.
    /// </summary>
    internal static class WpfTypes
    {
        private static readonly Dictionary<string, Assembly> Assemblies = new Dictionary<string, Assembly>();

        public static void Install()
        {
            lock (Assemblies)
            {
                if (Assemblies.Count > 0)
                {
                    return;
                }
                var core = Define("PresentationCore", Type.GetType("System.Windows.DependencyObject, WindowsBase, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", true),
                    "System.Windows.Media.Visual", "System.Windows.UIElement");
                var framework = Define("PresentationFramework", core["System.Windows.UIElement"],
                    "System.Windows.FrameworkElement", "System.Windows.Controls.Control", "System.Windows.Controls.ContentControl",
                    "System.Windows.Controls.UserControl");
                Define("PresentationFramework", framework["System.Windows.Controls.ContentControl"], "System.Windows.Window");
                Define("PresentationFramework", framework["System.Windows.FrameworkElement"], "System.Windows.Controls.Image");
                Define("PresentationFramework", framework["System.Windows.Controls.Control"], "System.Windows.Controls.RichTextBox");
                Define("PresentationFramework", null, "System.Windows.Data.IValueConverter");
                AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                {
                    Assembly assembly;
                    return Assemblies.TryGetValue(new AssemblyName(args.Name).Name, out assembly) ? assembly : null;
                };
            }
        }

        // Each type derives from the one before it.
        private static Dictionary<string, Type> Define(string assemblyName, Type baseType, params string[] typeNames)
        {
            Assembly existing;
            ModuleBuilder module;
            if (Assemblies.TryGetValue(assemblyName, out existing))
            {
                module = ((AssemblyBuilder)existing).GetDynamicModule(assemblyName);
            }
            else
            {
                var name = new AssemblyName(assemblyName) { Version = new Version(4, 0, 0, 0) };
                var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Run);
                Assemblies[assemblyName] = assembly;
                module = assembly.DefineDynamicModule(assemblyName);
            }
            var types = new Dictionary<string, Type>();
            foreach (string typeName in typeNames)
            {
                // No base type: an interface.
                var type = baseType == null
                    ? module.DefineType(typeName, TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract)
                    : module.DefineType(typeName, TypeAttributes.Public | TypeAttributes.Class, baseType);
                if (baseType != null)
                {
                    type.DefineDefaultConstructor(MethodAttributes.Public);
                }
                baseType = types[typeName] = type.CreateType();
            }
            return types;
        }
    }
}
