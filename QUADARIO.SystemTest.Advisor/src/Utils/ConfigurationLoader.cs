using System.IO;
using System.Xml.Linq;

namespace QUADARIO.SystemTest.Advisor.Utils
{
    /// <summary>
    /// Gives the Advisor's configuration: the default file shipped beside this assembly.
    /// </summary>
    public class ConfigurationLoader
    {
        private const string ConfigurationFileNameConstant = "AdvisorConfiguration.xml";

        /// <summary>
        /// Read on each call; a missing or malformed file throws to the caller, which logs it.
        /// </summary>
        public XDocument ConfigurationFile
        {
            get
            {
                CLogger.Instance.LogMessage(Messages.Messages.UsingDefaultConfigurationFile);
                return XDocument.Load(Path.Combine(Tools.GetLocalFolder(), ConfigurationFileNameConstant));
            }
        }
    }
}
