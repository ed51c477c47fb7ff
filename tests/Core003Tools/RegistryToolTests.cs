using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using QUADARIO.EikonDM.Tools.Reg;
using Xunit;

namespace EikonDM.Tests.Core003Tools
{
    public class RegistryToolTests
    {
        [Fact]
        public void DeltaRegistration_TakesTokensAndKeepsOnlyTheChanges()
        {
            string folder = Path.Combine(Path.GetTempPath(), "core003tools-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string current = Path.Combine(folder, "current.reg"), target = Path.Combine(folder, "target.reg");
            File.WriteAllText(current, "Windows Registry Editor Version 5.00\r\n\r\n[HKEY_CURRENT_USER\\Software\\X\\[ProductCode]]\r\n\"Path\"=\"[INSTALLDIR]\\\\bin\"\r\n\"Old\"=dword:00000001\r\n\r\n[HKEY_CURRENT_USER\\Software\\X\\Gone]\r\n@=\"a\"\r\n");
            File.WriteAllText(target, "Windows Registry Editor Version 5.00\r\n\r\n[HKEY_CURRENT_USER\\Software\\X\\[ProductCode]]\r\n\"Path\"=\"[INSTALLDIR]\\\\bin\"\r\n\"List\"=hex(7):61,00,00,00,62,00,00,00,00,00\r\n");
            var args = new RegFileArguments { ProductCode = "{P1}", InstallDir = @"C:\Eikon", IsPerMachine = true };

            // the class the program registers for IRegistryTool
            var tool = (IRegistryTool)System.Activator.CreateInstance(typeof(IRegistryTool).Assembly.GetType("QUADARIO.EikonDM.Tools.Reg.RegistryTool"), true);
            KeyEntry[] parsed;
            Assert.True(tool.ParseRegFile(target, out parsed, args));
            Assert.Equal(@"HKEY_LOCAL_MACHINE\Software\X\{P1}", parsed[0].FullPath);
            Assert.Equal(@"C:\Eikon\bin", parsed[0].Values[0].Object);

            List<KeyEntry> diff;
            Assert.True(tool.GetDiffEntriesFromRegFiles(current, null, target, null, out diff));
            KeyEntry changed = diff.Single(e => !e.MarkAsDeleted);
            Assert.Equal(new[] { "List", "Old" }, changed.Values.Select(v => v.Name));
            Assert.Equal(RegistryValueKind.MultiString, changed.Values[0].Kind);
            Assert.True(changed.Values[1].MarkAsDeleted);
            Assert.Equal(@"HKEY_CURRENT_USER\Software\X\Gone", diff.Single(e => e.MarkAsDeleted).FullPath);

            string delta = Path.Combine(folder, "delta.reg");
            Assert.True(tool.CreateRegFile(delta, diff.ToArray()));
            Assert.True(tool.CompareRegFile(delta, null, delta, null));
            KeyEntry[] reread;
            Assert.True(tool.ParseRegFile(delta, out reread));
            Assert.Equal(new[] { "a", "b" }, (string[])reread[0].Values[0].Object);
            Directory.Delete(folder, true);
        }
    }
}
