/*
 * Ways an installation can come about; Unknown is 0 and so is the default value.
 */
namespace QUADARIO.EikonDM.Data
{
    public enum InstallationMethod
    {   
	Unknown,
        DirectInstall,
        WebInstall,
        AutomaticUpdate,
        Rollback
    }
}
