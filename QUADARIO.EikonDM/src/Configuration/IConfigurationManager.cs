using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Configuration
{
    /// <summary>
    /// Loads the current and the input configuration and writes the product's configuration.
    /// </summary>
    public interface IConfigurationManager
    {
        int LoadCurrentConfiguration();
        int LoadInputConfiguration();
        string GetOMMSessionName();
        int ConfigureAll();
        int ConfigureAll(IUIObject theUIObject);
    }
}
