/*
 * Runs the uninstall of a held registry file as one cleanup step.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools;

namespace QUADARIO.EikonDM.Controller.Cleanup
{
    internal class CleanupTaskForRegistry : ICleanupTask
    {
        private readonly EikonDMRegFile _regFile;

        internal CleanupTaskForRegistry(EikonDMRegFile regFile)
        {
            _regFile = regFile;
        }

        public void Run()
        {
            // A task built with a null registry file does nothing when run.
            if (_regFile == null)
            {
                return;
            }

            _regFile.Uninstall();
        }

        public bool IsForRecovery { get; set; }
    }
}
