namespace QUADARIO.EikonDM.Controller
{
    /// <summary>
    /// Installs what an install workflow lists.
    /// </summary>
    internal interface IInstaller
    {
        int Install(Data.Xml.InstallWorkflow installWorkflow, string path = "", IEikonDM theEikonDM = null, UI.IUIObject theUIObject = null);
    }
}
