/*
 * Bare System.Exception subtype with no message, code or other data.
 */
namespace QUADARIO.EikonDM.EikonDMException.Update
{
    class NoUpdateInCitrixException : System.Exception
    {
        public NoUpdateInCitrixException() { }
    }
}
