using System.IO;
using System.Linq;
using System.Xml;
using QUADARIO.EikonDM.Utilities;
using System;
using Xunit;
using EikonDM.Tests.SystemTestEngine;

namespace EikonDM.Tests.Core
{
    public class AssemblyResolverTests
    {
        [Fact]
        public void Resolver_LoadsItsConfigurationAndTakesPathsFromTheSystemTest()
        {
            string folder = Path.Combine(Path.GetTempPath(), "core-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string config = Path.Combine(folder, "EikonDMAssemblyConfiguration.xml");
            File.WriteAllText(config,
                "<Assemblies><Assembly><Name>Lib.A</Name><Filename>Lib.A.dll</Filename>" +
                "<DefaultPath>libs</DefaultPath><CachePath></CachePath></Assembly></Assemblies>");

            // saved as the program keeps it, in a version folder: the cache cleanup after saving looks at its parent
            string saved = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "4.0")).FullName, "saved.xml");
            // The resolver takes its folder from the entry assembly: it runs where there is one.
            Assert.Equal(0, ExeDomain.Create<ResolverRun>().Save(config, Path.Combine(folder, "Group.B.dll"), saved));

            var doc = new XmlDocument();
            doc.Load(saved);
            var names = doc.SelectNodes("/Assemblies/Assembly/Name").Cast<XmlNode>().Select(n => n.InnerText).ToList();
            Assert.Contains("Lib.A", names);
            Assert.Contains("Group.B", names);
            // the embedded defaults are loaded too
            Assert.Contains("Interop.Stubs", names);
            Assert.Equal("libs", doc.SelectSingleNode("//Assembly[Name='Lib.A']/DefaultPath").InnerText);
        }
    }

    public class ResolverRun : MarshalByRefObject
    {
        public int Save(string config, string groupPath, string saved)
        {
            AssemblyResolver.InitializeAssemblyResolver(config, false);
            // 004's AssemblyLoader finds the resolver by this type name and hands it a group assembly.
            Type.GetType("QUADARIO.EikonDM.Utilities.AssemblyResolver, QUADARIO.EikonDM")
                .GetMethod("AddDefaultAssemblyPath", new[] { typeof(string), typeof(string) })
                .Invoke(null, new object[] { "Group.B", groupPath });
            return AssemblyResolver.SaveConfiguration(saved, true);
        }
    }
}
