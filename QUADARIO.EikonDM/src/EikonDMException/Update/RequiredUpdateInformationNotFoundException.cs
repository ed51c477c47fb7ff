/*
 * Data-less exception outside the InstallationException hierarchy, with only a parameterless
 * constructor.
 */
namespace QUADARIO.EikonDM.EikonDMException.Update
{
    class RequiredUpdateInformationNotFoundException : System.Exception
    {
        public RequiredUpdateInformationNotFoundException() { }
    }
}
