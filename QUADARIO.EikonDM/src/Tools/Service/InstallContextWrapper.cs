/*
 * Wraps a System.Configuration.Install.InstallContext. Instance exposes or replaces the wrapped
 * object directly, with no null checks.
 */
using System.Configuration.Install;

namespace QUADARIO.EikonDM.Tools.Service
{
    internal class InstallContextWrapper : IInstallContext
    {
        /// <summary>
        /// The internal instance
        /// </summary>
        private InstallContext _instance;

        /// <summary>
        /// Create method
        /// </summary>
        public IInstallContext Create(string logFilePath, string[] commandLine)
        {
            // Ignores the instance it is called on and returns a new wrapper around a new
            // InstallContext built from the log path and command line.
            return new InstallContextWrapper()
            {
                _instance = new InstallContext(logFilePath, commandLine)
            };
        }

        /// <summary>
        /// Gets or sets Instance property
        /// </summary>
        public InstallContext Instance
        {
            get
            {
                return this._instance;
            }
            
            set
            {
                this._instance = value;
            }
        }
    }
}
