using global::System.Diagnostics;
using global::System.IO;
using global::System.Linq;

namespace QUADARIO.EikonDM.Tools.System
{
    /// <summary>
    /// Starts processes by full path only, so a program of the same name in the current folder is
    /// never run instead: a bare file name is looked up in the system folder, then in PATH.
    /// </summary>
    public static class SecureProcess
    {
        public static global::System.Diagnostics.Process Start(ProcessStartInfo startInfo)
        {
            string fileName = startInfo.FileName.Trim('"');
            if (!Path.IsPathRooted(fileName))
            {
                string found = new[] { global::System.Environment.SystemDirectory }
                    .Concat((global::System.Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator))
                    .Where(folder => !string.IsNullOrEmpty(folder) && Path.IsPathRooted(folder))
                    .Select(folder => Path.Combine(folder, fileName))
                    .FirstOrDefault(File.Exists);
                if (found == null)
                {
                    throw new FileNotFoundException("Program not found by full path", fileName);
                }
                startInfo.FileName = found;
            }
            return global::System.Diagnostics.Process.Start(startInfo);
        }
    }
}
