/*
 * Data-less System.Exception subtype, not derived from InstallationException.
 */
namespace QUADARIO.EikonDM.EikonDMException.Update
{
    class AnotherCheckupdateIsRunningException : System.Exception
    {
        public AnotherCheckupdateIsRunningException() { }
    }
}
