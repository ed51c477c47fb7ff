using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.OpsConsole;

namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// Writes statistics for OpsConsole, one JSON line each ({"Name":...,"value":...}). The
    /// location (quotes allowed) is the result file, or a folder where the file
    /// techsupport_yyyyMMddHHmmss_pid.ops is made.
    /// </summary>
    public class OpsConsoleWrapper
    {
        private readonly ResultWriter _writer;

        public OpsConsoleWrapper(string location)
        {
            string path = (location ?? string.Empty).Trim().Trim('"');
            if (Directory.Exists(path))
            {
                path = Path.Combine(path, string.Format("techsupport_{0}_{1}.ops", DateTime.Now.ToString("yyyyMMddHHmmss"), Process.GetCurrentProcess().Id));
            }
            _writer = new ResultWriter(path);
        }

        public void WriteStatResult<TResult>(string statName, TResult result)
        {
            _writer.Append(statName, result);
        }

        /// <summary>
        /// Writes the statistics in one go.
        /// </summary>
        public void WriteStatAops(IEnumerable<Stat> stats)
        {
            foreach (Stat stat in stats)
            {
                _writer.Append(stat.StatName, stat.StatVal);
            }
        }
    }
}
