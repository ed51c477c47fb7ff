/*
 * Rerunning the program from copied files, cleaning up folders and delta registration files,
 * choosing a registration file, logging Office add-in keys, checking Office switches and
 * baselines, and adding or removing EBoost registry entries.
 */
namespace QUADARIO.EikonDM.Tools.EikonDMProcess
{
    public enum InstallFolderNameEnum
    {
        /// <summary>
        /// X, Y and Z are 0, 1 and 2 in declaration order.
        /// </summary>
        X,
        Y,
        Z,
    }

    internal interface IEikonDMProcess
    {
        int ReRun(RerunInfo rerunInfo);
        string CopyFilesForRerun(string targetFolderName, string eikonDMExeLocaion = "");
        void RemoveUnusedFolders();
        bool IsDeltaRegAvailable(string registrationFolder, string deltaRegFileName);
        string GetProperRegFilePath(string registrationFolder, string defaultRegFileName, string deltaRegFileName);
        void CleanupDeltaRegFiles();
        void WriteOfficeAddInRegistryKeysToLogFile();
        bool ValidateAppTempFolder(string appTempFolder);
        bool CheckSwitchNotDependOfficeParam();
        bool CheckEikonOfficeShimBaselineVersion();
        bool InstallEBoostRegistry(bool isPerMachine);
        bool RemoveEBoostRegistry(bool isPerMachine);
    }
}
