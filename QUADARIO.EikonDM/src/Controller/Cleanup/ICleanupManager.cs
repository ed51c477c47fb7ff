/*
 * Declares a cleanup manager whose AddTask overloads take registry files, control panel entries,
 * paths or shortcuts. Three Do methods cover normal, recovery and 3X cleanup, and ClearTask drops
 * the tasks.
 */
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Tools;

namespace QUADARIO.EikonDM.Controller.Cleanup
{
    internal interface ICleanupManager
    {
        void AddTask(EikonDMRegFile productRegFile);
        void AddTask(ControlPanelInfo controlPanelInfo);
        /// <summary>
        /// isFor3X defaults to false, so a call with only a path leaves the flag off.
        /// </summary>
        void AddTask(string path, bool isFor3X = false);
        void DoCleanup();
        void DoCleanupForRecovery();
        void DoCleanUpFor3X();
        void ClearTask();
        void AddTask(ShortcutInfo shortcutInfo);
    }

    internal interface ICleanupTask
    {
        void Run();

        /// <summary>
        /// Settable, so the flag can be changed after a task is created.
        /// </summary>
        bool IsForRecovery { get; set; }
    }
}
