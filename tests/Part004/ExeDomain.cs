using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace EikonDM.Tests.Part004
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
                    string folder = Path.Combine(Path.GetTempPath(), "p004-host-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(folder);
                    var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("SystemTestHost"), AssemblyBuilderAccess.Save, folder);
                    var type = assembly.DefineDynamicModule("SystemTestHost", "SystemTestHost.exe").DefineType("Program", TypeAttributes.Public);
                    var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
                    main.GetILGenerator().Emit(OpCodes.Ret);
                    type.CreateType();
                    assembly.SetEntryPoint(main);
                    assembly.Save("SystemTestHost.exe");
                    _domain = AppDomain.CreateDomain("SystemTestHost", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(new Uri(typeof(ExeDomain).Assembly.CodeBase).LocalPath) });
                    _domain.ExecuteAssembly(Path.Combine(folder, "SystemTestHost.exe"));
                }
                return (T)_domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
            }
        }
    }
}
