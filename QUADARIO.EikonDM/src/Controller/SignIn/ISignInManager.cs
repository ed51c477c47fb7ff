/*
 * Exposes a call that clears the current user's sign-in cookies, and a settable signed-on flag.
 */
namespace QUADARIO.EikonDM.Controller.SignIn
{
    internal interface ISignInManager
    {
        void ClearAllLevelCurrentUserSignInCookies();
        bool IsAlreadySignedOn { get; set; }
    }
}
