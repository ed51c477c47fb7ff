/*
 * Outcomes of an upgrade run numbered from 1, so default(UpgradeState), which is 0, matches no
 * member.
 */
namespace QUADARIO.EikonDM.Model
{
    public enum UpgradeState
    {
        NoUpdate = 1, // No need to update
        PrerequisiteFailed = 2,
        DownloadCompleted = 3,
        DownloadFailed = 4,
        InstallationFailed = 5,
        NewVersionReadyToActivate = 6
    }
}
