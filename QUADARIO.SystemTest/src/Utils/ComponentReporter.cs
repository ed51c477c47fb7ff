using System.Reflection;

namespace QUADARIO.SystemTest.Utils
{
    public static class ComponentReporter
    {
        /// <summary>
        /// Logs which system test component, and which version of it, is running.
        /// </summary>
        public static void ReportComponent()
        {
            AssemblyName name = Assembly.GetExecutingAssembly().GetName();
            Logger.Information("Component {0} version {1}", name.Name, name.Version);
        }
    }
}
