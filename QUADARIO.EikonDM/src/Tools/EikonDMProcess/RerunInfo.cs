/*
 * Plain field bag with no logic; TargetFolderName starts empty, the other fields at defaults.
 */
namespace QUADARIO.EikonDM.Tools.EikonDMProcess
{
    class RerunInfo
    {
        public string TargetFolderName = "";
        public bool Copy;
        public bool Elevate;
        public string AdditionalCommand;
        public bool WaitForExit;
    }
}
