/*
 * Writes the currently running processes, minus an excluded list, into the pending-update XML
 * file. The path comes from the product manager, the process list from the system tool, and the
 * file is loaded, changed and saved through the XML serializer.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Controller
{
    internal class PendingUpdateXmlController : IPendingUpdateXmlController
    {
        /// <summary>
        /// Returns 0 on success and -2 when the file is missing or cannot be loaded or saved; any
        /// earlier process list is overwritten, not merged.
        /// </summary>
        public int AddDependentProcesses()
        {
            string path = ObjectProvider.GetInstance<IProductManager>().GetPendingUpdateXmlPath();
            if (!ObjectProvider.GetInstance<IFile>().Exists(path))
                return -2;

            string exceptions = GetExceptionList();
            string processes =
                ObjectProvider.GetInstance<ISystemTool>().GetRunningProcesses(exceptions, true, true);

            IXmlSerializer serializer = ObjectProvider.GetInstance<IXmlSerializer>();
            PendingUpdateXml pendingUpdateXml;
            if (!serializer.TryLoad(path, out pendingUpdateXml))
                return -2;

            pendingUpdateXml.Processes = processes;
            return serializer.Save(path, pendingUpdateXml) ? 0 : -2;
        }

        private static string GetExceptionList()
        {
            string exceptionList = ObjectProvider.GetInstance<IParameters>().GetValue("_excludeProcesses");
            // A configured list replaces the built-in one entirely; only null or empty falls back
            // to the pipe-separated default.
            if (string.IsNullOrEmpty(exceptionList))
                exceptionList = "eikon.exe|eikonbox.exe|eikonboxnet.exe";
            return exceptionList;
        }
    }
}
