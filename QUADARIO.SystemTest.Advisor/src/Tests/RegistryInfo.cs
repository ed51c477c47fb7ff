/*
 * Plain configuration record for a registry test: key path, value name, expected value, comparison
 * mode, type, informative flag and optional result texts, plus a parser for type names.
 */
using System;
using QUADARIO.SystemTest.Groups;

namespace QUADARIO.SystemTest.Advisor.Tests
{
    public class RegistryInfo : TestInfo
    {
        public string Path { get; set; }
        public string Value { get; set; }
        public string Compare { get; set; }
        public RegType RegType { get; set; }
        public String InnerName { get; set; }
        public bool IsInformative { get; set; }
        public string ExpectedDescription { get; set; }
        public string UnexpectedDescription { get; set; }

        public static RegType GetTypeFromName(string regType)
        {
            // Exact, case-sensitive match on three type names. Anything else, such as "reg_sz" or
            // "REG_QWORD", maps to Unknown.
            switch (regType)
            {
                case "REG_DWORD":
                    return RegType.REG_DWORD; ;
                case "REG_SZ":
                    return RegType.REG_SZ;
                case "REG_BINARY":
                    return RegType.REG_BINARY;
                default:
                    return RegType.Unknown;
            }
        }
    }
}
