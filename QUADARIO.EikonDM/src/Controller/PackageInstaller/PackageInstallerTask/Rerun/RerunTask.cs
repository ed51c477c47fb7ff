/*
 * Relaunches the installer process and then stops the current run by throwing RerunException. The
 * launched instance is recognised by the "_rerun" parameter being "1" and goes on normally.
 * Subclasses decide only whether the relaunch asks for elevation.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Model;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Rerun
{
    internal class RerunTask : PackageInstallerTask
    {
        /// <summary>
        /// Either returns 0 in the relaunched instance or throws. Every result from ReRun, success
        /// included, becomes a RerunException that carries the result code.
        /// </summary>
        internal override int Run()
        {
            using (new BlocLog("RerunTask.Run"))
            {
                if (ObjectProvider.GetInstance<IParameters>().GetValue("_rerun") == "1")
                {
                    // Already rerun. Just return this function.
                    return 0;
                }

                // Asks for a copied, non-waiting relaunch with no extra command and no target
                // folder name. Elevation comes from the NeedElevate hook.
                var rerunSettings = new RerunInfo
                {
                    Copy = true,
                    AdditionalCommand = string.Empty,
                    Elevate = NeedElevate(),
                    WaitForExit = false,
                    TargetFolderName = string.Empty
                };

                var res = ObjectProvider.GetInstance<IEikonDMProcess>().ReRun(rerunSettings);

                string msg;
                // -801 and -954 get their own messages. Any other code, including a successful
                // relaunch, is reported as quitting in order to rerun.
                switch (res)
                {
                    case -801:
                        msg = "Rerun failed";
                        break;
                    case -954:
                        msg = "User aborted";
                        break;
                    default:
                        msg = "Quit in order to rerun";
                        break;
                }
                throw new RerunException(res, msg);
            }
        }

        /// <summary>
        /// The base task always asks for elevation.
        /// </summary>
        protected virtual bool NeedElevate()
        {
            using (new BlocLog("RerunTask.NeedElevate"))
            {
                return true;
            }
        }

    }

    internal class RerunTaskLessMsi : RerunTask
    {
        /// <summary>
        /// Elevates only when the update service log-on account has the privilege checked by
        /// IsEikonUpdateServiceLogOnHasPrivilege.
        /// </summary>
        protected override bool NeedElevate()
        {
            using (new BlocLog("RerunTaskLessMsi.Run"))
            {
                return ObjectProvider.GetInstance<IUpdateService>().IsEikonUpdateServiceLogOnHasPrivilege();
            }
        }
    }

    internal class RerunTaskPU : RerunTask
    {
        /// <summary>
        /// The PU variant never asks for elevation.
        /// </summary>
        protected override bool NeedElevate()
        {
            using (new BlocLog("RerunTaskPU.NeedElevate"))
            {
                return false;
            }
        }
    }
}
