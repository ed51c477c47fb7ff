/*
 * Base for the 3.x components. Install always reports true and Uninstall always false without
 * doing any work, and InstallComponent validates the setup path.
 */
namespace QUADARIO.EikonDM.Data.Component.Eikon3X
{
    internal class Eikon3XComponent : InstallComponent
    {
        public Eikon3XComponent(string setupPath) : base(setupPath)
        {
            
        }

        public override bool Install()
        {
            return true;
        }

        public override bool Uninstall()
        {
            return false;
        }
        
        public string MsiFilePath { get; set; }

    }
}
