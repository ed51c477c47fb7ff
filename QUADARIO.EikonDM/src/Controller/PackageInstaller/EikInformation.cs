/*
 * Per-package record tying a file name, its extraction folder, the parsed install workflow and a
 * runner together, with a copy-files flag that starts as true.
 */
using QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Controller.PackageInstaller
{
    internal class EikInformation
    {
        internal string Filename;
        internal string ExtractedFolder;
        internal InstallWorkflow InstallWorkflow;
        internal EikRunner.EikRunner Runner;

        internal bool IsCopyFilesRequired = true;

        /// <summary>
        /// True only for a workflow of exactly one task that is a RunTask whose Filename ends in
        /// "EikonDM.exe"; any other shape returns false.
        /// </summary>
        public bool IsSmallEikonDM()
        {
            if (InstallWorkflow.Tasks.Count != 1)
                return false;

            RunTask runTask = InstallWorkflow.Tasks[0] as RunTask;
            if (runTask == null)
                return false;

            return runTask.Filename.EndsWith("EikonDM.exe");
        }
    }
}
