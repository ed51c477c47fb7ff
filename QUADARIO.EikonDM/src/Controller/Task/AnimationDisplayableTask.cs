/*
 * Runs a task's work while a startup animation window is shown, holding the switching mutex and
 * wrapping the logger's start and end calls around Execute. Derived tasks override Execute, whose
 * result Run returns.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools;

namespace QUADARIO.EikonDM.Controller.Task
{
    internal class AnimationDisplayableTask : EikonDMTask
    {
        public override int Run()
        {
            int result;

            using (var startup = new StartupAnimation())
            {
                EikonDM.Instance.LockSwitchingMutex();

                startup.Show();

                var logger = ObjectProvider.GetInstance<ILogger>();
                logger.start();

                result = Execute();

                EikonDM.Instance.UnlockSwitchingMutex();

                logger.end();
            }

            return result;
        }

        /// <summary>
        /// Override point for the task's actual work; the default does nothing and reports success.
        /// </summary>
        public virtual int Execute()
        {
            return (int)HelperErrorCodes.Successful;
        }
    }
}
