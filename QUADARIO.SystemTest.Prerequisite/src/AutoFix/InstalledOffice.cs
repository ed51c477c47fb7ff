using Microsoft.Win32;
using QUADARIO.SystemTest.Tests.Prerequisites;

namespace QUADARIO.SystemTest.AutoFix
{
    /// <summary>
    /// The installed Excel's bitness, spelled like the product's Excel target ("x86", "x64").
    /// </summary>
    public class InstalledOffice : IOffice
    {
        /// <summary>
        /// The newest Excel whose install root holds EXCEL.EXE decides; empty when none does.
        /// </summary>
        public string GetBitness()
        {
            for (var version = 16; version >= 12; version--)
            {
                var regPath = "SOFTWARE\\Microsoft\\Office\\" + version + ".0\\Excel\\InstallRoot\\";
                if (System.Environment.Is64BitOperatingSystem && ExcelVersion.IsOfficeRegistryFilePathExist(regPath, "Path", RegistryView.Registry64, "EXCEL.EXE"))
                {
                    return "x64";
                }
                if (ExcelVersion.IsOfficeRegistryFilePathExist(regPath, "Path", RegistryView.Registry32, "EXCEL.EXE"))
                {
                    return "x86";
                }
            }
            return string.Empty;
        }
    }
}
