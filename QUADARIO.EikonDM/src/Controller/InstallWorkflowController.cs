/*
 * Runs an install workflow's tasks in order. Each task gets an executor, and the controller raises
 * progress events around each one. The run stops at the first task that has no executor or whose
 * executor returns a nonzero code, and the final code is reported through EndProcessing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADARIO.EikonDM.Controller.Executor;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Controller
{
    internal class InstallWorkflowController : IInstallWorflowController
    {
        public event EventHandler<StartProcessingEventArgs> StartProcessing;

        public event EventHandler<StartProcessingTaskEventArgs> StartProcessingTask;

        public event EventHandler<EndProcessingTaskEventArgs> EndProcessingTask;

        public event EventHandler<EndProcessingEventArgs> EndProcessing;

        /// <summary>
        /// Returns 0 when every task succeeds and -2 otherwise. A null workflow returns -2 at once,
        /// without raising any event.
        /// </summary>
        public int Install(InstallWorkflow installWorkflow)
        {
            if (installWorkflow == null)
            {
                return -2;
            }

            List<InstallWorkflowTask> tasks = installWorkflow.Tasks;
            int taskCount = tasks.Count;

            int ret = 0;
            {
                this.StartProcessing(this, new StartProcessingEventArgs());

                int taskIndex = 0;
                // Select is lazy, so each executor is built just before it runs. For example, with
                // three tasks where the second fails, tasks 1 and 2 are reported and the third is
                // never built.
                foreach (IInstallWorkflowTaskExecutor executor in tasks.Select(task => this.GetExecutor(installWorkflow, task)))
                {
                    // Incremented before use, so CurrentTaskIndex is 1-based.
                    taskIndex++;

                    if (executor == null)
                    {
                        ret = -2;
                        break;
                    }

                    this.StartProcessingTask(this, new StartProcessingTaskEventArgs
                    {
                        Task = executor.Task,
                        CurrentTaskIndex = taskIndex,
                        NumberOfTasks = taskCount
                    });

                    int executorResult = executor.Execute();
                    // EndProcessingTask is raised even when the task failed, so every
                    // StartProcessingTask is paired with an end event.
                    this.EndProcessingTask(this, new EndProcessingTaskEventArgs
                    {
                        Task = executor.Task
                    });

                    if (executorResult != 0)
                    {
                        ret = -2;
                        break;
                    }
                }

                // Raised after the loop, whether it completed or broke early, and it carries the
                // final code.
                this.EndProcessing(this, new EndProcessingEventArgs
                {
                    ReturnCode = ret
                });
            }

            return ret;
        }

        /// <summary>
        /// The checks are separate ifs, so if a task type matched more than one, the last match
        /// would win. A task type with no mapping here, such as SwitchTask or PrepareTask, returns
        /// null, which makes Install stop with -2.
        /// </summary>
        protected virtual IInstallWorkflowTaskExecutor GetExecutor(InstallWorkflow installWorkflow, InstallWorkflowTask task)
        {
            IInstallWorkflowTaskExecutor executor = null;

            if (task is BackupTask)
            {
                executor = new BackupTaskExecutor();
            }

            if (task is CheckTask)
            {
                executor = new CheckTaskExecutor();
            }

            if (task is DeleteTask)
            {
                executor = new DeleteTaskExecutor();
            }

            if (task is RunTask)
            {
                executor = new RunTaskExecutor();
            }

            if (task is StartProductTask)
            {
                executor = new StartProductTaskExecutor();
            }

            if (task is Uninstall5XTask)
            {
                executor = new Uninstall5XTaskExecutor();
            }

            if (task is UninstallTask)
            {
                executor = new UninstallTaskExecutor();
            }

            // The workflow and task are attached only to a real executor, so that executor can
            // read its own task data.
            if (executor != null)
            {
                executor.InstallWorkflow = installWorkflow;
                executor.Task = task;
            }

            return executor;
        }
    }
}
