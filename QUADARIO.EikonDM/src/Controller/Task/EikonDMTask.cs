/*
 * Base task type whose Run returns an integer result code. The base Run returns
 * NotSupportedOperation, so each derived task must override Run to do any work.
 */
using System.Threading.Tasks;
using QUADARIO.EikonDM.Controller.PackageInstaller;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools;

namespace QUADARIO.EikonDM.Controller.Task
{
    public class EikonDMTask
    {
        /// <summary>
        /// run the task.
        /// </summary>
        /// <returns>0: successful, others: failed.</returns>
        public virtual int Run()
        {
            return (int)HelperErrorCodes.NotSupportedOperation;
        }
    }
}
