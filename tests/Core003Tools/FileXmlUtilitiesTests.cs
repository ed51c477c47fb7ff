using System.IO;
using System.Xml;
using QUADARIO.EikonDM.Utilities;
using Xunit;

namespace EikonDM.Tests.Core003Tools
{
    public class FileXmlUtilitiesTests
    {
        [Fact]
        public void FileUtilities_CopiesMovesAndRemovesFoldersOnATempFolder()
        {
            string root = Path.Combine(Path.GetTempPath(), "core003tools-" + Path.GetRandomFileName());
            string source = FileUtilities.Combine(root, "src");
            Assert.True(FileUtilities.MakeDir(FileUtilities.Combine(source, "sub")));
            Assert.True(FileUtilities.WriteFile(FileUtilities.Combine(source, @"sub\a.txt"), "A"));

            string copy = FileUtilities.Combine(root, "copy");
            Assert.True(FileUtilities.CopyFolder(source, copy, true));
            string content = null;
            Assert.Equal(0, FileUtilities.ReadFile(FileUtilities.Combine(copy, @"sub\a.txt"), ref content));
            Assert.Equal("A", content);
            Assert.False(FileUtilities.CopyFile(FileUtilities.Combine(source, @"sub\a.txt"), FileUtilities.Combine(copy, @"sub\a.txt")));

            string moved = FileUtilities.Combine(root, "moved");
            Assert.True(FileUtilities.MoveFolder(copy, moved));
            Assert.False(FileUtilities.FolderExists(copy));
            Assert.Single(FileUtilities.SearchFileByPattern(moved, "*.txt", true));
            Assert.Equal(root, FileUtilities.GetParentFolder(moved + "\\"));

            Assert.True(FileUtilities.RemoveFolder(root, true));
            Assert.False(FileUtilities.FolderExists(root));
        }

        [Fact]
        public void XmlUtilities_SetsCreatesAndSavesNodes()
        {
            string file = Path.Combine(Path.GetTempPath(), "core003tools-" + Path.GetRandomFileName(), "EikonRoot.xml");
            Assert.Equal(0, XmlUtilities.WriteXmlStringToFile("<Product><CurrentVersion>4.0.1</CurrentVersion></Product>", file));
            Assert.NotEqual(0, XmlUtilities.WriteXmlStringToFile("<Product>", file));

            XmlDocument doc = null;
            Assert.Equal(0, XmlUtilities.loadDocumentFromUrl(ref doc, file));
            Assert.Equal(0, XmlUtilities.SetNodeChildText(doc.DocumentElement, "Version/Desktop", "4.0.2"));
            Assert.Equal(-1, XmlUtilities.SetNodeChildText(doc.DocumentElement, "Folder[@Name='x']", "y"));
            Assert.True(XmlUtilities.SetNodeAttribute(doc.DocumentElement, "PackageVersion", "7"));
            Assert.Equal(0, XmlUtilities.saveDocument(doc, file, true));

            Assert.Equal("4.0.2", XmlUtilities.ReadFromXML(file, "Product/Version/Desktop"));
            Assert.Equal("4.0.1", XmlUtilities.ReadFromXML(file, "Product/CurrentVersion"));
            XmlUtilities.loadDocumentFromUrl(ref doc, file);
            Assert.Equal("7", XmlUtilities.GetNodeAttribute(doc.DocumentElement, "PackageVersion", ""));
            Assert.Equal("n/a", XmlUtilities.GetNodeChildText(doc.DocumentElement, "Missing", "n/a"));
            Directory.Delete(Path.GetDirectoryName(file), true);
        }
    }
}
