/*
 * A dialog that can be shown, retitled with SetTitle, and closed.
 */
namespace QUADARIO.EikonDM.UI
{
    public interface IAnimationDialog
    {
        void Show();
        void Close();
        void SetTitle(string title);
    }
}
