using System.IO;
using System.Xml;
using KobraProviderManager;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Xml;
using Xunit;

namespace EikonDM.Tests.Core003
{
    public class SettingProviderTests
    {
        [Fact]
        public void Setting_IsWrittenFlushedAndReadBack()
        {
            string store = Path.Combine(Path.GetTempPath(), "core003-" + Path.GetRandomFileName(), "Configuration.xml");
            KobraConfigurationStore.Path = store;
            var provider = SettingProvider.Instance;

            string value = null;
            Assert.Equal(-2, provider.GetValue(SettingConstants.DATASTORE_MACHINE, "RDMC.PLATFORMCONFIG", ref value, "DEFAULT"));
            Assert.Equal("DEFAULT", value);

            Assert.Equal(0, provider.SetValue(SettingConstants.DATASTORE_MACHINE, "RDMC.PLATFORMCONFIG", "PROD"));
            provider.Flush(SettingConstants.DATASTORE_MACHINE);

            Assert.Equal(0, provider.GetValue(SettingConstants.DATASTORE_MACHINE, "RDMC.PLATFORMCONFIG", ref value, "DEFAULT"));
            Assert.Equal("PROD", value);
            var doc = new XmlDocument();
            doc.Load(store);
            Assert.Equal("PROD", doc.SelectSingleNode("//RDMC/PLATFORMCONFIG").InnerText);

            Assert.Equal(0, provider.RemoveValue(SettingConstants.DATASTORE_MACHINE, "RDMC.PLATFORMCONFIG"));
            Assert.Equal(-2, provider.GetValue(SettingConstants.DATASTORE_MACHINE, "RDMC.PLATFORMCONFIG", ref value, ""));
        }
    }
}
