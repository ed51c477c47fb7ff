using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace EikonDM.Tests.SystemTestEngine
{
    /// <summary>
    /// The system test finds its folders from the entry assembly, which a test runner does not
    /// have. Code that needs one runs in an application domain whose entry assembly is an empty
    /// program, as if started from an executable.
    /// </summary>
    internal static class ExeDomain
    {
        private static AppDomain _domain;

        public static T Create<T>() where T : MarshalByRefObject
        {
            lock (typeof(ExeDomain))
            {
                if (_domain == null)
                {
                    string folder = Path.Combine(Path.GetTempPath(), "systemtesthost-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(folder);
                    _domain = New(folder, "SystemTestHost");
                }
                return (T)_domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
            }
        }

        /// <summary>
        /// A new domain based in the test folder (Mono shares an assembly loaded by name between
        /// domains, so every domain takes the program from there) whose entry assembly is an empty
        /// program saved in the folder given, under a name of its own.
        /// </summary>
        public static AppDomain New(string folder, string name)
        {
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, folder);
            var type = assembly.DefineDynamicModule(name, name + ".exe").DefineType("Program", TypeAttributes.Public);
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            main.GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            assembly.SetEntryPoint(main);
            assembly.Save(name + ".exe");
            var domain = AppDomain.CreateDomain(name, null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(new Uri(typeof(ExeDomain).Assembly.CodeBase).LocalPath) });
            domain.ExecuteAssembly(Path.Combine(folder, name + ".exe"));
            return domain;
        }
    }
}
