using System.IO;
using System.Linq;
using System.Xml;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using Xunit;

namespace EikonDM.Tests.Core003
{
    public class XmlDocumentsTests
    {
        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "core003-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void EikonRootXml_IsReadChangedAndSaved()
        {
            string file = Path.Combine(NewFolder(), "EikonRoot.xml");
            File.WriteAllText(file,
                "<Product><CurrentVersion>4.0.1</CurrentVersion><InstalledVersions>4.0.1,4.0.0</InstalledVersions>" +
                "<PreparedVersion Folder=\"X2\">4.0.2</PreparedVersion><InstallID>{1}</InstallID>" +
                "<Folders><Folder Name=\"X1\" Version=\"4.0.1\" UseMSI=\"0\" /></Folders></Product>");
            var serializer = new EikonDmSerializer();

            EikonRootXml root;
            Assert.True(serializer.TryLoad(file, out root));
            Assert.Equal(new[] { "4.0.1", "4.0.0" }, root.InstalledVersions.Split(','));
            Assert.Equal("X2", root.PreparedVersion.Folder);
            Assert.Equal("X1", root.Folders.Single().Name);

            root.CurrentVersion = root.PreparedVersion.Text;
            root.PreparedVersion = null;
            Assert.True(serializer.Save(file, root));

            var doc = new XmlDocument();
            doc.Load(file);
            Assert.Equal("4.0.2", doc.SelectSingleNode("/Product/CurrentVersion").InnerText);
            Assert.Null(doc.SelectSingleNode("/Product/PreparedVersion"));
            Assert.Equal("4.0.1", doc.SelectSingleNode("/Product/Folders/Folder[@Name='X1']/@Version").Value);
        }

        [Fact]
        public void EikonXml_IsReadChangedAndSaved()
        {
            string file = Path.Combine(NewFolder(), "Eikon.xml");
            File.WriteAllText(file,
                "<Product><Name>Desk</Name><MSIProductCode>{A}</MSIProductCode><Version><Desktop>DESK_4.0</Desktop>" +
                "<Add-ons><Add-on>ADDON_1.0</Add-on></Add-ons></Version>" +
                "<Features><Feature><Name>UpdateService</Name><Value>true</Value></Feature></Features></Product>");
            var serializer = new EikonDmSerializer();

            EikonXml eikon;
            Assert.True(serializer.TryLoad(file, out eikon));
            Assert.Equal("{A}", eikon.MsiProductCode);
            Assert.Equal("ADDON_1.0", eikon.Version.AddOns.Single().Text);
            Assert.Equal("true", eikon.Features.Single(f => f.Name == "UpdateService").Value);

            eikon.Version.AddOns.Add(new EikonAddOnNode { Text = "ADDON2_2.0" });
            Assert.True(serializer.Save(file, eikon));

            var doc = new XmlDocument();
            doc.Load(file);
            Assert.Equal(2, doc.SelectNodes("/Product/Version/Add-ons/Add-on").Count);
            Assert.Equal("DESK_4.0", doc.SelectSingleNode("/Product/Version/Desktop").InnerText);
        }

        [Fact]
        public void UpdatesHistoryXml_AppendsAnUpdateAndKeepsTheResult()
        {
            string file = Path.Combine(NewFolder(), "UpdatesHistory.xml");
            File.WriteAllText(file,
                "<UpdateHistory><Update><Action>Install</Action><Name>Desk</Name><Version>4.0.1</Version></Update>" +
                "<UpdatesResult><UpgradeData>u</UpgradeData></UpdatesResult></UpdateHistory>");
            var serializer = new EikonDmSerializer();

            UpdateHistoryXml history;
            Assert.True(serializer.TryLoad(file, out history));
            history.AppendNode(new UpdateNode { Action = "Uninstall", Name = "Desk", Version = "4.0.1" });
            Assert.True(serializer.Save(file, history));

            UpdateHistoryXml reloaded;
            Assert.True(serializer.TryLoad(file, out reloaded));
            Assert.Equal(new[] { "Install", "Uninstall" }, reloaded.Updates.Select(u => u.Action));
            Assert.Equal("u", reloaded.UpdatesResult.UpgradeData);
        }

        [Fact]
        public void TryLoad_FailsOnAMissingOrBrokenFile()
        {
            string folder = NewFolder();
            string broken = Path.Combine(folder, "EikonRoot.xml");
            File.WriteAllText(broken, "<Product><CurrentVersion>");
            var serializer = new EikonDmSerializer();

            EikonRootXml root;
            Assert.False(serializer.TryLoad(Path.Combine(folder, "none.xml"), out root));
            Assert.False(serializer.TryLoad(broken, out root));
            Assert.Null(root);
        }
    }
}
