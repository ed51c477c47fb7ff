/*
 * Works out which Windows version and edition the local machine runs, reduces the answer to one
 * key string in RawValue, and registers the outcome that each key leads to. Construction runs
 * Init, which reads the processor AddressWidth through WMI into _bit and only then builds the
 * result table, so every 'bit' redefinition receives that value. At run time RunTestCase calls
 * GetValue. GetValue picks a branch from the leading characters of Win32_OperatingSystem.Version
 * and refines it with the suite mask, service pack, hotfix list or OperatingSystemSKU, publishing
 * caption, osSKU, nEdition, RawValue and bit through SetVariable. ProcessTestResults and
 * ReplaceVariablesWrapper then run, and Description is returned, or an empty string if any of
 * those steps throws.
 */
using System;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.OpsConsole.Core;
using System.Linq;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    /// <summary>
    /// Derives from BaseTestCase&lt;string&gt;, so RawValue holds a plain string key. The class
    /// state is small: the suite mask constants, the width string read once in Init, and two
    /// internal properties that mirror their values into the variable store. Everything else lives
    /// in the result table built by CreateResultsList, whose keys must stay textually identical to
    /// the strings GetValue assigns to 'version'.
    /// </summary>
    public class OperatingSystem : BaseTestCase<string>
    {

        #region Members
        // Win32_OperatingSystem flags, ref: http://msdn.microsoft.com/en-us/library/aa394239(v=vs.85).aspx
        public const int VER_SUITE_SMALLBUSINESS = 0x00000001;      // Microsoft Small Business Server is installed with the server.
        /// <summary>
        /// The flags are single bits, each a power of two, so several can be set at once in one
        /// SuiteMask value and each is tested on its own with a bitwise AND. Adding a flag means
        /// adding a constant and an explicit test in GetValue; nothing iterates over these
        /// constants.
        /// </summary>
        public const int VER_SUITE_ENTERPRISE = 0x00000002;         // Windows Server 2003, Enterprise Edition is installed.
        public const int VER_SUITE_BACKOFFICE = 0x00000004;         // Microsoft BackOffice components are installed.
        public const int VER_SUITE_COMMUNICATIONS = 0x00000008;     // Windows Server 2003 is installed with Message Queuing.
        public const int VER_SUITE_TERMINAL = 0x00000010;           // Terminal Services is installed. When this feature is installed, the system is limited to two user connections. Use Terminal Services to enforce client licensing.
        public const int VER_SUITE_SMALLBUSINESS_RESTRICTED = 0x00000020; // Microsoft Small Business Server is installed with the server. However, the server is restricted to 75 connections.
        public const int VER_SUITE_EMBEDDEDNT = 0x00000040;         // Windows XP Embedded is installed.
        public const int VER_SUITE_DATACENTER = 0x00000080;         // Windows Server 2003, Datacenter Edition is installed.
        public const int VER_SUITE_SINGLEUSERTS = 0x00000100;       // Remote Desktop is supported, but only one interactive session is supported. This value is unavailable for client operating systems.
        /// <summary>
        /// This is the one suite flag GetValue tests, and only on a 5.1 version. Example: a
        /// SuiteMask of 784 (0x310) ANDed with 0x200 gives 512, so the key 'XP' becomes 'XP_Home';
        /// a mask of 16 (0x10) ANDed with 0x200 gives 0 and the key stays 'XP'.
        /// </summary>
        public const int VER_SUITE_PERSONAL = 0x00000200;           // Windows XP Home Edition is installed.
        public const int VER_SUITE_BLADE = 0x00000400;              // Windows Server 2003, Web Edition is installed.

        // Holds the processor address width
        private string _bit = String.Empty;
        /// <summary>
        /// Backing store for _nEdition. It starts as an empty string, so reading the property
        /// before any assignment returns "" rather than null.
        /// </summary>
        private string _nEditionString = "";
        /// <summary>
        /// The setter writes the field first and then pushes the same text to the 'nEdition'
        /// variable, keeping the two in step. GetValue writes the 'nEdition' variable by calling
        /// SetVariable directly and does not go through this property, so those writes leave
        /// _nEditionString as it was.
        /// </summary>
        internal string _nEdition
        {
            get
            {
                return _nEditionString;
            }
            set
            {
                _nEditionString = value;
                // The variable name is the same one that GetValue resets to "" at the start of
                // each run and sets to 'N ' for N editions, so an assignment through this property
                // and a later GetValue run write to the same slot.
                SetVariable("nEdition", value);
            }
        }

        /// <summary>
        /// Backing store for _OSbit. It is separate from _bit, which holds the WMI AddressWidth
        /// text, and it starts empty.
        /// </summary>
        private string _OSbitString = "";
        /// <summary>
        /// Mirrors its value into the 'bit' variable, the same name that GetValue fills from _bit
        /// at the end of a successful run and sets to '-' on the missing-caption exit. Whichever
        /// write happens last decides what the variable holds.
        /// </summary>
        internal string _OSbit
        {
            get
            {
                return _OSbitString;
            }
            set
            {
                _OSbitString = value;
                SetVariable("bit", value);
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Passes the code 'OPERATESYS' to the base constructor and then calls Init. As a result,
        /// creating an instance already performs the processor WMI query and fills the whole result
        /// table before any test run, and the base object is fully constructed by the time Init
        /// calls AddTestResult and AddGlobalResult.
        /// </summary>
        public OperatingSystem() : base("OPERATESYS")
        {
            Init();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds the key in a local 'version' string. The raw Version text is replaced by a family
        /// key chosen from its leading characters, and that key is then refined with suite mask,
        /// service pack, hotfix or SKU data. For a version that no branch matches, such as
        /// '6.4.9841', 'version' keeps the raw WMI text and that text becomes RawValue. The only
        /// early return is for a missing caption.
        /// </summary>
        protected override void GetValue()
        {
            // Resets the display variables at the start of every run, so values from an earlier
            // run on the same instance do not carry over. The 6.2, 6.3 and 10.0 branches later
            // overwrite osSKU and caption. The 5.x, 6.0 and 6.1 branches leave osSKU as '-' and
            // caption as "".
            SetVariable("nEdition", "");
            SetVariable("osSKU", "-");
            SetVariable("caption", "");

            // The caption read gates everything that follows. The code treats both an empty or
            // null result and the literal text 'Unknown' as no data. The same 'Unknown' text is
            // what the hotfix checks below compare against, so the two conventions must stay the
            // same.
            string caption = Utils.WMIQuery.GetWMIStringValue("SELECT Caption FROM Win32_OperatingSystem", "Caption");
            if (string.IsNullOrEmpty(caption) || caption.Equals("Unknown"))
            {
                // Early exit. RawValue becomes the 'unableToRetrieveDataError' key, which is
                // registered last in CreateResultsList with Alert status, and caption, osSKU and
                // bit are shown as '-'. On this path the closing SetVariable calls for RawValue
                // and bit are skipped, so 'RawValue' is not published as a variable.
                RawValue = "unableToRetrieveDataError";
                SetVariable("osSKU", "-");
                SetVariable("caption", "-");
                SetVariable("bit", "-");
                return;
            }
            // Trimming is needed because the caption is later compared for exact equality with the
            // XP x64 caption text, and the 6.2 and later branches publish it unchanged. Leading or
            // trailing whitespace from WMI would make that equality fail and would show up in the
            // displayed caption.
            caption = caption.Trim();
            // Unlike the caption, Version is read without an empty or 'Unknown' guard. Every
            // branch test below takes Substring(0, 3), so the text must have at least three
            // characters; a shorter value makes Substring throw ArgumentOutOfRangeException, and
            // RunTestCase then returns an empty string.
            string version = Utils.WMIQuery.GetWMIStringValue("SELECT Version FROM Win32_OperatingSystem", "Version");
            // Branches compare only the leading characters: '5.1.2600' gives '5.1' and '6.3.9600'
            // gives '6.3'. For '10.0.19045' the first three characters are '10.', which match none
            // of the three-character tests, so control reaches the last branch, which compares
            // four characters and finds '10.0'.
            if (version.Substring(0, 3).Equals("5.0"))
            {
                // Version 5.0 gets no edition or hotfix refinement. Its key '2000' maps to the
                // single 'tr.9.win2k' entry with Fail status.
                version = "2000";
            }
            else if (version.Substring(0, 3).Equals("5.1"))
            {
                version = "XP";
                // SuiteMask is read only for 5.1 versions. Convert.ToInt32 parses the decimal
                // text, so '784' becomes 784. Non-numeric text such as 'Unknown' throws
                // FormatException, and that exception is not caught inside GetValue.
                string suitemasks = Utils.WMIQuery.GetWMIStringValue("SELECT SuiteMask FROM Win32_OperatingSystem", "SuiteMask");
                int suitemask = Convert.ToInt32(suitemasks);
                // The AND keeps only bit 0x200, so the result is either 0 or 512, and the '> 1'
                // comparison therefore acts as a non-zero test for this one flag. The result
                // replaces 'XP' completely; the hotfix suffix below is appended to whichever of
                // the two keys was chosen.
                if ((suitemask & VER_SUITE_PERSONAL) > 1)
                {
                    version = "XP_Home";
                }
                // The service pack major version is compared as text, so only the exact string '2'
                // triggers the hotfix lookup. With '1' or '3' the lookup is skipped and the key
                // stays 'XP' or 'XP_Home'.
                string servicePack = Utils.WMIQuery.GetWMIStringValue("SELECT ServicePackMajorVersion FROM Win32_OperatingSystem", "ServicePackMajorVersion");
                if (servicePack.Equals("2"))
                {
                    // The hotfix query is wrapped so that a WMI error only writes a log entry. The
                    // key then stays without the suffix instead of the whole classification
                    // failing.
                    try
                    {
                        // The WHERE clause names the hotfix directly, so the query either finds
                        // that one entry or nothing. The code reads any result other than the text
                        // 'Unknown' as meaning the hotfix is installed.
                        string kb = Utils.WMIQuery.GetWMIStringValue("SELECT HotFixID FROM Win32_QuickFixEngineering WHERE HotFixID = 'KB891117'", "HotFixID");
                        if (!kb.Equals("Unknown"))
                        {
                            // The suffix is appended with no separator, giving 'XPKB891117' or
                            // 'XP_HomeKB891117'. These are exactly the keys registered for the two
                            // hotfix results. The 5.2 branch uses an underscore ('_KB955536'), so
                            // the two suffix styles must not be swapped.
                            version += "KB891117";
                        }
                    }
                    catch (Exception ex)
                    {
                        // Each of the three hotfix catch sites logs with its own tag
                        // ('GetValue():', 'GetValue()2:', 'GetValue()3:'), so a log line shows
                        // which lookup failed. Only the exception message is logged, not the stack
                        // trace.
                        Logger.Error("OperatingSystem.GetValue(): exception = " + ex.Message);
                    }
                }
            }
            else if (version.Substring(0, 3).Equals("5.2"))
            {
                // Version 5.2 defaults to 'Server2003'. The single override is the x64 desktop
                // caption, which must match the whole trimmed caption exactly; any difference in
                // wording or spacing leaves the server key in place.
                version = "Server2003";
                if (caption.Equals("Microsoft(R) Windows(R) XP Professional x64 Edition"))
                {
                    // Once the key is 'XPx64', the Server2003 test below is false. So no hotfix
                    // suffix is ever added to this key, and it always maps to the 'tr.9.xp64'
                    // entry.
                    version = "XPx64";
                }

                // The key is tested again here rather than using an else, so the hotfix logic runs
                // only when the caption override above did not fire.
                if (version.Equals("Server2003"))
                {
                    // _bit is the AddressWidth text read once in Init, not a fresh query. Only the
                    // exact strings '32' and '64' lead to a hotfix lookup; any other text skips
                    // both lookups and leaves plain 'Server2003'.
                    if (_bit.Equals("32"))
                    {
                        try
                        {
                            // The 32-bit path queries the plain hotfix ID and the 64-bit path
                            // below queries the '-v2' ID. Both append the same '_KB955536' suffix,
                            // so either one leads to the key 'Server2003_KB955536' and the
                            // 'tr.9.2003_kb955536' entry.
                            string kb = Utils.WMIQuery.GetWMIStringValue("SELECT HotFixID FROM Win32_QuickFixEngineering WHERE HotFixID = 'KB955536'", "HotFixID");
                            if (!kb.Equals("Unknown"))
                            {
                                version += "_KB955536";
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("OperatingSystem.GetValue()2: exception = " + ex.Message);
                        }
                    }
                    else if (_bit.Equals("64"))
                    {
                        try
                        {
                            string kb = Utils.WMIQuery.GetWMIStringValue("SELECT HotFixID FROM Win32_QuickFixEngineering WHERE HotFixID = 'KB955536-v2'", "HotFixID");
                            if (!kb.Equals("Unknown"))
                            {
                                // Same suffix as the 32-bit path, so the two widths cannot be told
                                // apart from RawValue; the 'bit' variable published at the end is
                                // what carries the difference.
                                version += "_KB955536";
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("OperatingSystem.GetValue()3: exception = " + ex.Message);
                        }
                    }
                }
            }
            else if (version.Substring(0, 3).Equals("6.0"))
            {
                // This is the default for 6.0 when the SKU matches no case below.
                // 'Vista_UnknownEdition' has no exact entry of its own, but its text starts with
                // 'Vista_', the prefix of the 'Vista_.*' family entry registered in
                // CreateResultsList.
                version = "Vista_UnknownEdition";

                #region OperatingSystemSKU
                // ref: http://msdn.microsoft.com/en-us/library/aa394239(v=vs.85).aspx
                string operatingSystemSKU = Utils.WMIQuery.GetWMIStringValue("SELECT OperatingSystemSKU FROM Win32_OperatingSystem", "OperatingSystemSKU");
                int OperatingSystemSKU = Convert.ToInt32(operatingSystemSKU);

                // Version 6.0 covers both client and server SKUs, so this one switch produces keys
                // with either the 'Vista_' or the '2008_' prefix. Each case overwrites the default
                // key; a SKU with no case keeps 'Vista_UnknownEdition' even if it is a server
                // edition.
                switch (OperatingSystemSKU)
                {
                    case 0x00000001: // Ultimate Edition
                        version = "Vista_Ultimate";
                        break;

                    case 0x00000002: // Home Basic Edition
                        version = "Vista_HomeBasic";
                        break;

                    case 0x00000003: // Home Premium Edition
                        // SKU 3 yields 'Vista_HomeBasicPremium'. The string must stay identical to
                        // the key of the 'tr.9.vista.homebasicpremium' entry, or this edition
                        // would fall back to the family entry.
                        version = "Vista_HomeBasicPremium";
                        break;

                    case 0x00000004: // Enterprise Edition
                        version = "Vista_EnterpriseEdition";
                        break;

                    case 0x00000005: // Home Basic N Edition
                        version = "Vista_HomeBasicN";
                        break;

                    case 0x00000006: // Business Edition
                        version = "Vista_Business";
                        break;

                    case 0x00000007: // Standard Edition
                        // All server SKUs under 6.0 get the '2008_' prefix. Example: SKU 7 gives
                        // '2008_StandardServer', which is registered with Fail status like every
                        // other '2008_' key.
                        version = "2008_StandardServer";
                        break;

                    case 0x00000008: // Datacenter Edition
                        version = "2008_DatacenterServer";
                        break;

                    case 0x00000009: // Small Business Edition
                        version = "2008_SmallBusinessServer";
                        break;

                    case 0x0000000A: // Enterprise Edition
                        version = "2008_EnterpriseServer";
                        break;

                    case 0x0000000B: // Starter Edition
                        version = "Vista_Starter";
                        break;

                    case 0x0000000C: // Datacenter Edition (Core)
                        version = "2008_DatacenterServerCore";
                        break;

                    case 0x0000000D: // Standard Edition (Core)
                        version = "2008_StandardServerCore";
                        break;

                    case 0x0000000E: // Enterprise Edition (Core)
                        version = "2008_EnterpriseServerCore";
                        break;

                    case 0x0000000F: // Enterprise Edition for Itanium-based Systems
                        version = "2008_EnterpriseServerItanium";
                        break;

                    case 0x00000010: //Business N
                        // SKU 0x10 gives 'Vista_BusinessN'. Under 6.0 the N editions get their own
                        // keys, unlike 6.2 and later, where N is recorded only through the
                        // nEdition variable.
                        version = "Vista_BusinessN";
                        break;

                    case 0x00000011: // Web Server Edition
                        version = "2008_WebServer";
                        break;

                    case 0x00000012: // Cluster Server Edition
                        version = "2008_ClusterServer";
                        break;

                    case 0x00000013: // Home Server Edition
                        version = "2008_HomeServer";
                        break;

                    case 0x00000014: // Storage Server Express Editions
                        version = "2008_StorageExpressServer";
                        break;

                    case 0x00000015: // Storage Server Standard Edition
                        version = "2008_StorageStandardServer";
                        break;

                    case 0x00000016: // Storage Server Workgroup Edition
                        version = "2008_StorageWorkgroupServer";
                        break;

                    case 0x00000017: // Storage Server Enterprise Edition
                        version = "2008_StorageEnterpriseServer";
                        break;

                    case 0x00000018: // Windows Essential Business Server Management Server.
                        // SKU 0x18 reuses the key of SKU 9, so both SKUs resolve to the same
                        // '2008_SmallBusinessServer' entry and cannot be told apart by RawValue.
                        version = "2008_SmallBusinessServer";
                        break;

                    case 0x00000019: // Microsoft Windows Essential Business Server Security Server.
                        // SKU 0x19 (25) maps to the premium key, the last case in this switch. Any
                        // SKU above 25 keeps the 'Vista_UnknownEdition' default.
                        version = "2008_SmallBusinessServerPremium";
                        break;
                }
                #endregion
            }

            else if (version.Substring(0, 3).Equals("6.1"))
            {
                // Default for 6.1. 'Seven_UnknownEdition' has no exact entry and shares the
                // 'Seven_' prefix with the family entry, which carries Alert status. Server SKUs
                // in this branch use the '2008R2_' prefix instead.
                version = "Seven_UnknownEdition";

                #region OperatingSystemSKU
                // ref: http://msdn.microsoft.com/en-us/library/windows/desktop/ee309833(v=vs.85).aspx
                string operatingSystemSKU = Utils.WMIQuery.GetWMIStringValue("SELECT OperatingSystemSKU FROM Win32_OperatingSystem", "OperatingSystemSKU");
                int OperatingSystemSKU = Convert.ToInt32(operatingSystemSKU);

                switch (OperatingSystemSKU)
                {
                    case 0x00000001: // Ultimate Edition
                        version = "Seven_Ultimate";
                        break;

                    case 0x00000002: // Home Basic Edition
                        version = "Seven_HomeBasic";
                        break;

                    case 0x00000003: // Home Premium Edition
                        // Home Premium is the only 6.1 SKU whose key depends on the width. With
                        // _bit '64' the key is 'Seven_HomeBasicPremium64'; with any other text,
                        // including '32', it is 'Seven_HomeBasicPremium'. Both keys are registered
                        // with Pass.
                        if (_bit.Equals("64"))
                        {
                            version = "Seven_HomeBasicPremium64";
                        }
                        else
                        {
                            version = "Seven_HomeBasicPremium";
                        }
                        break;

                    case 0x00000004: // Enterprise Edition
                        version = "Seven_Enterprise";
                        break;

                    case 0x00000005: // Home Basic N Edition
                        version = "Seven_HomeBasicN";
                        break;

                    // SKUs 6 and 0x10 have no case in this switch, so on 6.1 they keep
                    // 'Seven_UnknownEdition' and fall under the 'Seven_' family entry.
                    case 0x00000007: // Standard Edition
                        version = "2008R2_StandardServer";
                        break;

                    case 0x00000008: // Datacenter Edition
                        version = "2008R2_DatacenterServer";
                        break;

                    case 0x00000009: // Small Business Edition
                        version = "2008R2_SmallBusinessServer";
                        break;

                    case 0x0000000A: // Enterprise Edition
                        version = "2008R2_EnterpriseServer";
                        break;

                    case 0x0000000B: // Starter Edition
                        version = "Seven_Starter";
                        break;

                    case 0x0000000C: // Datacenter Edition (core)
                        version = "2008R2_DatacenterServerCore";
                        break;

                    case 0x0000000D: // Standard Edition (core)
                        version = "2008R2_StandardServerCore";
                        break;

                    case 0x0000000E: // Enterprise Edition (core)
                        version = "2008R2_EnterpriseServerCore";
                        break;

                    case 0x0000000F: // Enterprise Edition for Itanium-based Systems
                        version = "2008R2_EnterpriseServerItanium";
                        break;

                    case 0x00000011: // Web Server Edition
                        version = "2008R2_WebServer";
                        break;

                    case 0x00000012: // Cluster Server Edition
                        version = "2008R2_ClusterServer";
                        break;

                    case 0x00000013: // Home Server Edition
                        version = "2008R2_HomeServer";
                        break;

                    case 0x00000014: // Storage Server Express Editions
                        version = "2008R2_StorageExpressServer";
                        break;

                    case 0x00000015: // Storage Server Standard Edition
                        version = "2008R2_StorageStandardServer";
                        break;

                    case 0x00000016: // Storage Server Workgroup Edition
                        version = "2008R2_StorageWorkgroupServer";
                        break;

                    case 0x00000017: // Storage Server Enterprise Edition
                        version = "2008R2_StorageEnterpriseServer";
                        break;

                    case 0x00000018: // Essential Server Solution Management
                        // SKU 0x18 gives '2008R2_ServerForSmallBusiness', which is registered with
                        // Fail, while the neighbouring SKU 0x19 gives a key registered with Pass.
                        version = "2008R2_ServerForSmallBusiness";
                        break;

                    case 0x00000019: // Essential Server Solution Additional
                        version = "2008R2_SmallBusinessServerPremium";
                        break;

                    case 0x0000001B: // Enterprise N Edition
                        // The N variants of Enterprise and Ultimate (0x1B, 0x1C) map onto the same
                        // keys as the plain editions. Unlike the 6.2 and later branches, this
                        // branch does not set the 'nEdition' variable for them, so it stays ""
                        // from the reset.
                        version = "Seven_Enterprise";
                        break;

                    case 0x0000001C: // Ultimate N Edition
                        version = "Seven_Ultimate";
                        break;
                    case 0x00000030: // Professional Edition
                        // Professional SKUs start at 0x30. SKUs 0x30, 0x31 and 0x45 all give
                        // 'Seven_Pro', and E variants such as 0x46 and 0x47 likewise reuse the
                        // Enterprise and Ultimate keys.
                        version = "Seven_Pro";
                        break;
                    case 0x00000031: // Professional N Edition
                        version = "Seven_Pro";
                        break;
                    case 0x00000045: // Professional E Edition
                        version = "Seven_Pro";
                        break;
                    case 0x00000046: // Enterprise E Edition
                        version = "Seven_Enterprise";
                        break;
                    case 0x00000047: // Ultimate E Edition
                        version = "Seven_Ultimate";
                        break;
                }
                #endregion
            }
            else if (version.Substring(0, 3).Equals("6.2"))
            {
                // Default for 6.2, covering both client and server SKUs.
                // 'EightOrServer2012_UnknownEdition' does not start with 'Eight_', so it has its
                // own Alert entry instead of relying on the 'Eight_.*' entry.
                version = "EightOrServer2012_UnknownEdition";

                #region OperatingSystemSKU
                // ref: http://msdn.microsoft.com/en-us/library/windows/desktop/ee309833(v=vs.85).aspx
                string operatingSystemSKU = Utils.WMIQuery.GetWMIStringValue("SELECT OperatingSystemSKU FROM Win32_OperatingSystem", "OperatingSystemSKU");
                int OperatingSystemSKU = Convert.ToInt32(operatingSystemSKU);
                switch (OperatingSystemSKU)
                {
                    // Two labels share one body: SKUs 4 and 0x46 give 'Eight_Enterprise' and leave
                    // nEdition at the "" set by the reset.
                    case 0x00000004: // Enterprise Edition
                    case 0x00000046: // Enterprise E Edition
                        version = "Eight_Enterprise";
                        break;

                    case (0x0000001B): // Enterprise N Edition
                        // N editions keep the same key as the plain edition and record the
                        // difference only through nEdition = 'N ', so one result entry serves
                        // both. The trailing space is part of the value.
                        SetVariable("nEdition", "N ");
                        version = "Eight_Enterprise";
                        break;
                    case 0x00000007: // Standard Edition
                        // Every '2012_' server key is registered with Fail, while the 'Eight_'
                        // client keys are registered with Pass, so the prefix chosen here decides
                        // the status.
                        version = "2012_StandardServer";
                        break;

                    case 0x00000008: // Datacenter Edition
                        version = "2012_DatacenterServer";
                        break;

                    case 0x00000009: // Small Business Edition
                        version = "2012_SmallBusinessServer";
                        break;

                    case 0x0000000A: // Enterprise Edition
                        version = "2012_EnterpriseServer";
                        break;

                    case 0x0000000C: // Datacenter Edition (core)
                        version = "2012_DatacenterServerCore";
                        break;

                    case 0x0000000D: // Standard Edition (core)
                        version = "2012_StandardServerCore";
                        break;

                    case 0x0000000E: // Enterprise Edition (core)
                        version = "2012_EnterpriseServerCore";
                        break;

                    case 0x0000000F: // Enterprise Edition for Itanium-based Systems
                        version = "2012_EnterpriseServerItanium";
                        break;

                    case 0x00000011: // Web Server Edition
                        version = "2012_WebServer";
                        break;

                    case 0x00000012: // Cluster Server Edition
                        version = "2012_ClusterServer";
                        break;

                    case 0x00000013: // Home Server Edition
                        version = "2012_HomeServer";
                        break;

                    case 0x00000014: // Storage Server Express Editions
                        version = "2012_StorageExpressServer";
                        break;

                    case 0x00000015: // Storage Server Standard Edition
                        version = "2012_StorageStandardServer";
                        break;

                    case 0x00000016: // Storage Server Workgroup Edition
                        version = "2012_StorageWorkgroupServer";
                        break;

                    case 0x00000017: // Storage Server Enterprise Edition
                        version = "2012_StorageEnterpriseServer";
                        break;

                    case 0x00000018: // Essential Server Solution Management
                        version = "2012_ServerForSmallBusiness";
                        break;

                    case 0x00000019: // Essential Server Solution Additional
                        version = "2012_SmallBusinessServerPremium";
                        break;

                    // The parentheses around the case constant do not change its value. SKU 0x31
                    // (49) sets nEdition to 'N ' and then gives 'Eight_Pro'.
                    case (0x00000031): // Professional N Edition
                        SetVariable("nEdition", "N ");
                        version = "Eight_Pro";
                        break;
                    case (0x00000030): // Professional Edition
                    case 0x00000045: // Professional E Edition
                        version = "Eight_Pro";
                        break;
                    // Core N (0x62, 98) and Core (0x65, 101) both resolve to 'Eight_Core'; only
                    // the N variant sets nEdition.
                    case 0x00000062: // Core N Edition
                        SetVariable("nEdition", "N ");
                        version = "Eight_Core";
                        break;
                    case 0x00000065: // Core Edition
                        version = "Eight_Core";
                        break;
                }
                #endregion
                // Published after the switch, so osSKU holds the raw WMI text, for example '48',
                // not the parsed number or the key. The 6.0 and 6.1 branches never reach this call
                // and leave osSKU as '-'.
                SetVariable("osSKU", operatingSystemSKU);
                // The caption is published exactly as trimmed above, vendor word included. Only
                // the 10.0 branch edits the text before publishing it.
                SetVariable("caption", caption);
            }
            else if (version.Substring(0, 3).Equals("6.3"))
            {
                // Default for 6.3, with its own Alert entry 'tr.9.eightOne_2012R2.unknown'. As in
                // 6.2, client and server SKUs share this one switch.
                version = "EightOneOrServer2012R2_UnknownEdition";

                #region OperatingSystemSKU
                // ref: http://msdn.microsoft.com/en-us/library/windows/desktop/ee309833(v=vs.85).aspx
                string operatingSystemSKU = Utils.WMIQuery.GetWMIStringValue("SELECT OperatingSystemSKU FROM Win32_OperatingSystem", "OperatingSystemSKU");
                int OperatingSystemSKU = Convert.ToInt32(operatingSystemSKU);
                switch (OperatingSystemSKU)
                {
                    case 0x00000004: // Enterprise Edition
                    case 0x00000046: // Enterprise E Edition
                        version = "EightOne_Enterprise";
                        break;

                    // Same N pattern as 6.2: the key is the plain Enterprise key, and the N marker
                    // goes only into the nEdition variable.
                    case 0x0000001B: // Enterprise N Edition
                        SetVariable("nEdition", "N ");
                        version = "EightOne_Enterprise";
                        break;

                    case 0x00000007: // Standard Edition
                        version = "2012R2_StandardServer";
                        break;

                    case 0x00000008: // Datacenter Edition
                        version = "2012R2_DatacenterServer";
                        break;

                    case 0x0000000C: // Datacenter Edition (core)
                        version = "2012R2_DatacenterServerCore";
                        break;

                    case 0x0000000D: // Standard Edition (core)
                        version = "2012R2_StandardServerCore";
                        break;

                    // SKU 0x21 (33) gives '2012R2_Foudation'. The text must stay identical to the
                    // key of its entry, which is the only 2012R2 entry registered with Fail.
                    case 0x00000021: // Server Foundation
                        version = "2012R2_Foudation";
                        break;

                    case 0x00000030: // Professional Edition
                        version = "EightOne_Pro";
                        break;

                    case 0x00000031: // Professional N Edition
                        SetVariable("nEdition", "N ");
                        version = "EightOne_Pro";
                        break;

                    // SKUs 0x32 and 0x3B to 0x3E have no label comments. Each maps to its own
                    // '2012R2_Essential...' key, and all of those keys are registered with Pass.
                    case 0x00000032:
                        version = "2012R2_Essential";
                        break;

                    case 0x0000003B:
                        version = "2012R2_EssentialServerManagement";
                        break;

                    case 0x0000003C:
                        version = "2012R2_EssentialServerAdditional";
                        break;

                    case 0x0000003D:
                        version = "2012R2_EssentialServerManagementSVC";
                        break;

                    case 0x0000003E:
                        version = "2012R2_EssentialServerAdditionalSVC";
                        break;

                    // Here 0x45 shares its body with 0x62, so it also sets nEdition to 'N ' and
                    // yields 'EightOne_Core'.
                    case 0x00000045:
                    case 0x00000062: // Core N Edition
                        SetVariable("nEdition", "N ");
                        version = "EightOne_Core";
                        break;

                    case 0x00000065: // Core Edition
                        version = "EightOne_Core";
                        break;
                }
                #endregion
                // Same publication step as in the 6.2 branch. osSKU is the raw SKU text and
                // caption is the trimmed WMI caption with no further editing.
                SetVariable("osSKU", operatingSystemSKU);
                SetVariable("caption", caption);
            }
            else if (version.Substring(0, 4).Equals("10.0"))
            {
                // The switch below reduces each known SKU to one of these three words. Any SKU
                // without a case leaves editionType empty, and Contains never finds "" in this
                // array, so such a SKU always counts as unsupported.
                string[] supportedOSEdition = { "Enterprise", "Professional", "Home" }; // For Eikon version newer than 4.0.32000
                string operatingSystemSKU = Utils.WMIQuery.GetWMIStringValue("SELECT OperatingSystemSKU FROM Win32_OperatingSystem", "OperatingSystemSKU");
                // Unlike the older branches, the text 'Unknown' is guarded. OperatingSystemSKU
                // then stays 0, which matches no case, so editionType stays empty and the edition
                // is treated as unsupported instead of throwing.
                int OperatingSystemSKU = 0;
                if (operatingSystemSKU != "Unknown")
                {
                    OperatingSystemSKU = Convert.ToInt32(operatingSystemSKU);
                }
                string editionType = string.Empty;
                // The switch only sets editionType and, for N variants, nEdition; the version key
                // is chosen after it from the width and the three CommonUtil checks.
                switch (OperatingSystemSKU)
                {
                    // For SKU 0x1B the body sets nEdition and then 'goto case 0x00000004' jumps
                    // into the Enterprise body. C# allows no implicit fall-through out of a
                    // section that has statements, so goto case is how the N variants share the
                    // body after doing their extra step.
                    case 0x0000001B:            // Win 10 Enterprise N
                        SetVariable("nEdition", "N ");
                        goto case 0x00000004;
                    case 0x00000004:            // Win 10 x64 Enterprise; Win 10 x64 Enterprise 2015 LTSB; Win 10 x86 Enterprise; Win 10 ARM64 Enterprise
                    case 0x00000046:            // Win 10 Enterprise E
                    case 0x0000007D:            // Win 10 Enterprise LTSB/LTSC
                    case 0x0000007E:            // Win 10 Enterprise LTSB/LTSC N
                        editionType = "Enterprise";
                        break;

                    case 0x00000031:            // Win 10 Pro N
                        // Same pattern for Pro N: mark nEdition with 'N ', then jump to the
                        // Professional body. Example: SKU 49 gives editionType 'Professional' and
                        // nEdition 'N '.
                        SetVariable("nEdition", "N ");
                        goto case 0x00000030;
                    case 0x00000030:            // Win 10 x64 Pro; Win 10 x86 Pro; Win 10 ARM64 Pro
                    case 0x00000045:            // Win 10 Pro E
                        editionType = "Professional";
                        break;

                    case 0x00000062: // Win 10 Core N; Win 10 Home N
                        // Core N follows the same pattern and ends with editionType 'Home'.
                        // Without the goto it would need its own copy of that assignment.
                        SetVariable("nEdition", "N ");
                        goto case 0x00000065;
                    case 0x00000065: // Win 10 Core; Win 10 Home
                        editionType = "Home";
                        break;
                }
                // The width test takes precedence over everything else. With _bit '32' the key is
                // 'Ten_Unsupported_32Bit' (Fail) whatever the edition, although the switch above
                // may already have set nEdition.
                if (_bit == "32")
                {
                    version = "Ten_Unsupported_32Bit";
                }
                else if (Utils.CommonUtil.IsRunningInStandaloneVersion() || Utils.CommonUtil.IsRunningByInstaller() || Utils.CommonUtil.IsRunningEikonNewerThan("4.0.32000"))
                {
                    // Example: SKU 48 gives editionType 'Professional', which is in the list, so
                    // with any check true the key is 'Ten_SupportedEdition' (Pass). SKU 0 gives
                    // "", so the key is 'Ten_UnsupportedEdition' (Alert).
                    version = (supportedOSEdition.Contains(editionType)) ? "Ten_SupportedEdition" : "Ten_UnsupportedEdition";
                }
                else
                {
                    // When all three checks are false, a supported edition gets the alert variant
                    // of the two version-check keys, registered with Alert status, rather than the
                    // Pass key.
                    version = (supportedOSEdition.Contains(editionType)) ? "Ten_Alert_UnsupportEikonVersion" : "Ten_UnsupportedEdition";
                }
                // Removes every occurrence of the vendor word and trims what is left. A caption
                // 'Microsoft Windows 10 Pro' is published as 'Windows 10 Pro'. This is the only
                // branch that alters the caption text.
                caption = caption.Replace("Microsoft", string.Empty).Trim();
                // osSKU here may be the text 'Unknown', since the guard above only kept it from
                // being parsed, not from being published.
                SetVariable("osSKU", operatingSystemSKU);
                SetVariable("caption", caption);
            }
            // Reached by every path except the missing-caption exit. The value is also mirrored
            // into the 'RawValue' variable, so it sits in the same variable store as caption and
            // osSKU.
            RawValue = version;
            SetVariable("RawValue", RawValue);
            // Publishes the width read in Init. GetValue never queries it again, so every run
            // reports the width captured when the object was constructed.
            SetVariable("bit", _bit);
        }

        /// <summary>
        /// GetValue runs first and sets RawValue and the variables before ProcessTestResults and
        /// ReplaceVariablesWrapper are called. Any exception from these steps, such as a
        /// FormatException from a SKU parse, is swallowed without logging, and the caller receives
        /// an empty string instead of Description.
        /// </summary>
        protected override string RunTestCase()
        {
            try
            {
                GetValue();
                ProcessTestResults();
                ReplaceVariablesWrapper();
                return this.Description;
            }
            catch
            {
                return "";
            }
        }

        #endregion

        #region Init
        /// <summary>
        /// Fills the identity fields used by the base (title and recommendation from the Messages
        /// resources, group id, test id '9', group name), then reads the width, and only after that
        /// builds the result list. Called once, from the constructor.
        /// </summary>
        public void Init()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_9;
            _groupId = "#group.prerequisites.software";
            _testId = "9";
            // The description default is left null, while the recommendation default comes from a
            // resource; per-key text is supplied by each TestResult's message argument.
            _defaultDescription = null;
            _defaultRecommendation = Messages.Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_9;
            _groupName = "Prerequisites";

            // Added to set bit value
            _bit = Utils.WMIQuery.GetWMIStringValue("SELECT AddressWidth FROM Win32_Processor", "AddressWidth");

            // This call must come after the _bit assignment. Each ReDefineResult receives _bit as
            // a constructor argument, and the string reference passed at that moment is what it
            // gets, so calling this first would hand String.Empty to every 'bit' redefinition.
            CreateResultsList();
        }

        /// <summary>
        /// Registers one TestResult for each key that GetValue can produce, and after each one the
        /// ReDefineResult entries tied to it by the same result id, such as 'tr.9.win2k'. Most
        /// groups set OS, OSValid, SP, minMemory, cpuSpeed and bit, and the hotfix groups add
        /// HOTFIX. In every group that sets OSValid, its text equals the TestStatus name, so keep
        /// the two in step when changing a status.
        /// </summary>
        private void CreateResultsList()
        {
            // 1. Add result content
            AddTestResult(new TestResult("2000",
                "tr.9.win2k",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_WIN2K
                ));

            // 2. Redefine replaceable variables
            AddGlobalResult(new ReDefineResult("tr.9.win2k", "redef.OS.2000", "OS", "2000"));
            // OSValid repeats the Fail status as text. The redefinition id 'redef.OS.2000' is used
            // twice in this group, once for OS and once for OSValid, so ids are not unique per
            // variable.
            AddGlobalResult(new ReDefineResult("tr.9.win2k", "redef.OS.2000", "OSValid", "Fail"));
            // Each group carries its own SP value; the 5.0 group sets '0', while the XP groups set
            // '2' and the 2003 and Vista groups set '1'.
            AddGlobalResult(new ReDefineResult("tr.9.win2k", "redef.9.10.2000", "SP", "0"));
            // minMemory and cpuSpeed use the same literal values in every group of this list, so
            // changing one of them means editing each group.
            AddGlobalResult(new ReDefineResult("tr.9.win2k", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.win2k", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            // The last line of each group passes the width captured in Init, so the 'bit' value
            // attached to the result is the same string GetValue publishes at the end of a run.
            AddGlobalResult(new ReDefineResult("tr.9.win2k", "redef.OS.bit", "bit", _bit));

            #region QUADARIO XP
            // The plain 'XP' key is reached for version 5.1 when bit 0x200 is clear in the suite
            // mask and no KB891117 suffix was added, for example with service pack 3.
            AddTestResult(new TestResult("XP",
                "tr.9.xppro",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_XPPRO
                ));
            // The XP groups use the OS value 'XP' for every 5.1 variant, Home and x64 included, so
            // OS alone cannot tell them apart; the result id can.
            AddGlobalResult(new ReDefineResult("tr.9.xppro", "redef.OS.XP", "OS", "XP"));
            AddGlobalResult(new ReDefineResult("tr.9.xppro", "redef.OS.XP", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.xppro", "redef.9.10.xp", "SP", "2"));
            AddGlobalResult(new ReDefineResult("tr.9.xppro", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.xppro", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.xppro", "redef.OS.bit", "bit", _bit));

            // Reached for version 5.1 with service pack '2', bit 0x200 clear, and a hotfix query
            // that returned something other than 'Unknown'.
            AddTestResult(new TestResult("XPKB891117",
                "tr.9.xpproKB891117",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_XPPROHF
                ));
            // Only the groups whose keys carry a hotfix suffix set HOTFIX, so the variable has no
            // value from this list for the other keys.
            AddGlobalResult(new ReDefineResult("tr.9.xpproKB891117", "redef.Hotfix.KB891117", "HOTFIX", "KB891117"));
            AddGlobalResult(new ReDefineResult("tr.9.xpproKB891117", "redef.OS.XP", "OS", "XP"));
            AddGlobalResult(new ReDefineResult("tr.9.xpproKB891117", "redef.OS.XP", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.xpproKB891117", "redef.9.10.xp", "SP", "2"));
            AddGlobalResult(new ReDefineResult("tr.9.xpproKB891117", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.xpproKB891117", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.xpproKB891117", "redef.OS.bit", "bit", _bit));

            // Reached for version 5.1 when the suite mask has bit 0x200 set, for example 512 or
            // 784, and no hotfix suffix was added.
            AddTestResult(new TestResult("XP_Home",
                "tr.9.xphome",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_XPHOME
                ));
            AddGlobalResult(new ReDefineResult("tr.9.xphome", "redef.OS.XP", "OS", "XP"));
            AddGlobalResult(new ReDefineResult("tr.9.xphome", "redef.OS.XP", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.xphome", "redef.9.10.xp", "SP", "2"));
            AddGlobalResult(new ReDefineResult("tr.9.xphome", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.xphome", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.xphome", "redef.OS.bit", "bit", _bit));

            // Reached only when both refinements apply: the Home bit is set, the service pack is
            // '2', and KB891117 is found. The suffix is appended after the Home substitution,
            // which gives this exact order of parts.
            AddTestResult(new TestResult("XP_HomeKB891117",
                "tr.9.xphomeKB891117",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_XPHOMEHF
                ));
            AddGlobalResult(new ReDefineResult("tr.9.xphomeKB891117", "redef.Hotfix.KB891117", "HOTFIX", "KB891117"));
            AddGlobalResult(new ReDefineResult("tr.9.xphomeKB891117", "redef.OS.XP", "OS", "XP"));
            AddGlobalResult(new ReDefineResult("tr.9.xphomeKB891117", "redef.OS.XP", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.xphomeKB891117", "redef.9.10.xp", "SP", "2"));
            AddGlobalResult(new ReDefineResult("tr.9.xphomeKB891117", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.xphomeKB891117", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.xphomeKB891117", "redef.OS.bit", "bit", _bit));

            // Reached only for version 5.2 with the exact x64 desktop caption. It never carries a
            // hotfix suffix, so no 'XPx64_...' key exists.
            AddTestResult(new TestResult("XPx64",
                "tr.9.xp64",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_XP64
                ));
            AddGlobalResult(new ReDefineResult("tr.9.xp64", "redef.OS.XP", "OS", "XP"));
            AddGlobalResult(new ReDefineResult("tr.9.xp64", "redef.OS.XP", "OSValid", "Fail"));
            // SP uses its own redefinition id 'redef.9.10.xp64', although its value '2' is the
            // same as in the other XP groups.
            AddGlobalResult(new ReDefineResult("tr.9.xp64", "redef.9.10.xp64", "SP", "2"));
            AddGlobalResult(new ReDefineResult("tr.9.xp64", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.xp64", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.xp64", "redef.OS.bit", "bit", _bit));
            #endregion

            #region QUADARIO 2003
            // Reached for version 5.2 when _bit is '32' or '64' and the matching hotfix query
            // returned something other than 'Unknown'. Both widths land here because they append
            // the same suffix.
            AddTestResult(new TestResult("Server2003_KB955536",
                "tr.9.2003_kb955536",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2003_KB955536
                ));
            // HOTFIX is set to the plain ID even when the 64-bit path matched the '-v2' ID, so it
            // names the fix, not the exact query used.
            AddGlobalResult(new ReDefineResult("tr.9.2003_kb955536", "redef.Hotfix.KB955536", "HOTFIX", "KB955536"));
            AddGlobalResult(new ReDefineResult("tr.9.2003_kb955536", "redef.OS.2003", "OS", "2003"));
            AddGlobalResult(new ReDefineResult("tr.9.2003_kb955536", "redef.OS.2003", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2003_kb955536", "redef.9.10.2003sp1", "SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.9.2003_kb955536", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2003_kb955536", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2003_kb955536", "redef.OS.bit", "bit", _bit));

            // Plain 'Server2003' covers version 5.2 without the x64 caption when the hotfix is
            // missing, the lookup threw, or _bit is neither '32' nor '64'.
            AddTestResult(new TestResult("Server2003",
                "tr.9.2003",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2003
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2003", "redef.OS.2003", "OS", "2003"));
            AddGlobalResult(new ReDefineResult("tr.9.2003", "redef.OS.2003", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2003", "redef.9.10.2003sp1", "SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.9.2003", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2003", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2003", "redef.OS.bit", "bit", _bit));
            #endregion

            #region QUADARIO VISTA
            // Family entry for 6.0. Its key ends in '.*', unlike the exact keys that follow.
            // 'Vista_UnknownEdition', produced for unlisted SKUs, has no exact entry and shares
            // only this prefix.
            AddTestResult(new TestResult("Vista_.*",
                "tr.9.vista",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_VISTA
                ));
            AddGlobalResult(new ReDefineResult("tr.9.vista", "redef.OS.VISTA", "OS", "VISTA"));
            AddGlobalResult(new ReDefineResult("tr.9.vista", "redef.OS.VISTA", "OSValid", "Fail"));
            // All Vista groups set SP to '1' with id 'redef.9.10.vistasp1', while the 2008 groups
            // set '0' with 'redef.9.10.vistasp0', even though both families come from the same 6.0
            // branch.
            AddGlobalResult(new ReDefineResult("tr.9.vista", "redef.9.10.vistasp1", "SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.9.vista", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.vista", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.vista", "redef.OS.bit", "bit", _bit));

            #region Vista Editions
            // Produced by SKU 1 on version 6.0. Like every Vista key it is registered with Fail,
            // so for this family the edition changes only the message text, not the status.
            AddTestResult(new TestResult("Vista_Ultimate",
                "tr.9.vista.ultimate",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_ULTIMATE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.vista.ultimate", "redef.OS.VISTA", "OS", "VISTA"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.ultimate", "redef.OS.VISTA", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.ultimate", "redef.9.10.vistasp1", "SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.ultimate", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.ultimate", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.ultimate", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 2 on 6.0. The id 'tr.9.vista.homebasic' differs from the key in case
            // and punctuation; keys and ids are separate strings.
            AddTestResult(new TestResult("Vista_HomeBasic",
                "tr.9.vista.homebasic",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_HOMEBASIC
                ));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasic", "redef.OS.VISTA", "OS", "VISTA"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasic", "redef.OS.VISTA", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasic", "redef.9.10.vistasp1", "SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasic", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasic", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasic", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 3 on 6.0. The key must match the string that GetValue assigns
            // character for character, 'Basic' included.
            AddTestResult(new TestResult("Vista_HomeBasicPremium",
                "tr.9.vista.homebasicpremium",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_HOMEBASICPREMIUM
                ));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasicpremium", "redef.OS.VISTA", "OS", "VISTA"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasicpremium", "redef.OS.VISTA", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasicpremium", "redef.9.10.vistasp1", "SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasicpremium", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasicpremium", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasicpremium", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 4 on 6.0, with the key 'Vista_EnterpriseEdition'; the 6.1 Enterprise
            // key drops the 'Edition' suffix.
            AddTestResult(new TestResult("Vista_EnterpriseEdition",
                "tr.9.vista.enterprise",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_ENTERPRISE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.vista.enterprise", "redef.OS.VISTA", "OS", "VISTA"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.enterprise", "redef.OS.VISTA", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.enterprise", "redef.9.10.vistasp1", "SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.enterprise", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.enterprise", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.enterprise", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 5 on 6.0. Vista N editions get separate keys such as this one, while
            // later versions use the nEdition variable instead.
            AddTestResult(new TestResult("Vista_HomeBasicN",
                "tr.9.vista.homebasicN",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_HOMEBASICN
                ));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasicN", "redef.OS.VISTA", "OS", "VISTA"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasicN", "redef.OS.VISTA", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasicN", "redef.9.10.vistasp1", "SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasicN", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasicN", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.homebasicN", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 6, which exists only in the 6.0 switch; on 6.1 the same SKU has no
            // case and ends in the family entry.
            AddTestResult(new TestResult("Vista_Business",
                "tr.9.vista.business",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_BUSINESS
                ));
            AddGlobalResult(new ReDefineResult("tr.9.vista.business", "redef.OS.VISTA", "OS", "VISTA"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.business", "redef.OS.VISTA", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.business", "redef.9.10.vistasp1", "SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.business", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.business", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.business", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0B (11) on 6.0 and registered with Fail; the matching 6.1 key
            // 'Seven_Starter' is registered with Alert.
            AddTestResult(new TestResult("Vista_Starter",
                "tr.9.vista.starter",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_STARTER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.vista.starter", "redef.OS.VISTA", "OS", "VISTA"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.starter", "redef.OS.VISTA", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.starter", "redef.9.10.vistasp1", "SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.starter", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.starter", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.starter", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x10 (16) on 6.0, the last Vista client SKU in the switch.
            AddTestResult(new TestResult("Vista_BusinessN",
                "tr.9.vista.businessN",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_BUSINESSN
                ));
            AddGlobalResult(new ReDefineResult("tr.9.vista.businessN", "redef.OS.VISTA", "OS", "VISTA"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.businessN", "redef.OS.VISTA", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.businessN", "redef.9.10.vistasp1", "SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.businessN", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.businessN", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.vista.businessN", "redef.OS.bit", "bit", _bit));
            #endregion
            #endregion

            #region QUADARIO 2008
            // Produced by SKU 7 on version 6.0. The '2008_' groups all use OS '2008', OSValid
            // 'Fail' and SP '0'.
            AddTestResult(new TestResult("2008_StandardServer",
                "tr.9.2008.standardserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008_STANDARDSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008.standardserver", "redef.OS.2008", "OS", "2008"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.standardserver", "redef.OS.2008", "OSValid", "Fail"));
            // The SP id 'redef.9.10.vistasp0' is shared by most groups from here to the end of the
            // list, including the 2012, Windows 10 family and error groups. The Windows 10 groups
            // use their own ids instead.
            AddGlobalResult(new ReDefineResult("tr.9.2008.standardserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.standardserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.standardserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.standardserver", "redef.OS.bit", "bit", _bit));

            #region 2008 Editions
            // Produced by SKU 8 on 6.0. The datacenter and enterprise Core variants below come
            // from SKUs 0x0C to 0x0E.
            AddTestResult(new TestResult("2008_DatacenterServer",
                "tr.9.2008.datacenterserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008_DATACENTERSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008.datacenterserver", "redef.OS.2008", "OS", "2008"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.datacenterserver", "redef.OS.2008", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.datacenterserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.datacenterserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.datacenterserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.datacenterserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0A (10) on 6.0, not by SKU 4, which on 6.0 yields the Vista
            // Enterprise client key.
            AddTestResult(new TestResult("2008_EnterpriseServer",
                "tr.9.2008.enterpriseserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008_ENTERPRISESERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseserver", "redef.OS.2008", "OS", "2008"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseserver", "redef.OS.2008", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0C (12) on 6.0. Each Core edition has its own key and entry,
            // separate from the full installation of the same edition.
            AddTestResult(new TestResult("2008_DatacenterServerCore",
                "tr.9.2008.datacenterservercore",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008_DATACENTERSERVERCORE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008.datacenterservercore", "redef.OS.2008", "OS", "2008"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.datacenterservercore", "redef.OS.2008", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.datacenterservercore", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.datacenterservercore", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.datacenterservercore", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.datacenterservercore", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0D (13) on 6.0.
            AddTestResult(new TestResult("2008_StandardServerCore",
                "tr.9.2008.standardservercore",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008_STANDARDSERVERCORE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008.standardservercore", "redef.OS.2008", "OS", "2008"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.standardservercore", "redef.OS.2008", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.standardservercore", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.standardservercore", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.standardservercore", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.standardservercore", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0E (14) on 6.0.
            AddTestResult(new TestResult("2008_EnterpriseServerCore",
                "tr.9.2008.enterpriseservercore",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008_ENTERPRISESERVERCORE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseservercore", "redef.OS.2008", "OS", "2008"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseservercore", "redef.OS.2008", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseservercore", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseservercore", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseservercore", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseservercore", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x11 (17) on 6.0.
            AddTestResult(new TestResult("2008_WebServer",
                "tr.9.2008.webserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008_WEBSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008.webserver", "redef.OS.2008", "OS", "2008"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.webserver", "redef.OS.2008", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.webserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.webserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.webserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.webserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x12 (18) on 6.0.
            AddTestResult(new TestResult("2008_ClusterServer",
                "tr.9.2008.clusterserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008_CLUSTERSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008.clusterserver", "redef.OS.2008", "OS", "2008"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.clusterserver", "redef.OS.2008", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.clusterserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.clusterserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.clusterserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.clusterserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x13 (19) on 6.0.
            AddTestResult(new TestResult("2008_HomeServer",
                "tr.9.2008.homeserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008_HOMESERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008.homeserver", "redef.OS.2008", "OS", "2008"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.homeserver", "redef.OS.2008", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.homeserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.homeserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.homeserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.homeserver", "redef.OS.bit", "bit", _bit));

            // The four storage keys come from SKUs 0x14 to 0x17 (20 to 23) on 6.0, one key each.
            AddTestResult(new TestResult("2008_StorageExpressServer",
                "tr.9.2008.storageexpressserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008_STORAGEEXPRESSSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageexpressserver", "redef.OS.2008", "OS", "2008"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageexpressserver", "redef.OS.2008", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageexpressserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageexpressserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageexpressserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageexpressserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x15 (21) on 6.0.
            AddTestResult(new TestResult("2008_StorageStandardServer",
                "tr.9.2008.storagestandardserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008_STORAGESTANDARDSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storagestandardserver", "redef.OS.2008", "OS", "2008"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storagestandardserver", "redef.OS.2008", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storagestandardserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storagestandardserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storagestandardserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storagestandardserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x16 (22) on 6.0.
            AddTestResult(new TestResult("2008_StorageWorkgroupServer",
                "tr.9.2008.storageworkgroupserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008_STORAGEWORKGROUPSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageworkgroupserver", "redef.OS.2008", "OS", "2008"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageworkgroupserver", "redef.OS.2008", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageworkgroupserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageworkgroupserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageworkgroupserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageworkgroupserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x17 (23) on 6.0.
            AddTestResult(new TestResult("2008_StorageEnterpriseServer",
                "tr.9.2008.storageenterpriseserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008_STORAGEENTERPRISESERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageenterpriseserver", "redef.OS.2008", "OS", "2008"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageenterpriseserver", "redef.OS.2008", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageenterpriseserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageenterpriseserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageenterpriseserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.storageenterpriseserver", "redef.OS.bit", "bit", _bit));

            // Reached by two SKUs on 6.0, 9 and 0x18 (24), because both cases assign this key.
            AddTestResult(new TestResult("2008_SmallBusinessServer",
                "tr.9.2008.smallbusinessserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008_SMALLBUSINESSSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008.smallbusinessserver", "redef.OS.2008", "OS", "2008"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.smallbusinessserver", "redef.OS.2008", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.smallbusinessserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.smallbusinessserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.smallbusinessserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.smallbusinessserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x19 (25) on 6.0, the highest SKU that the 6.0 switch handles.
            AddTestResult(new TestResult("2008_SmallBusinessServerPremium",
                "tr.9.2008.smallbusinessserverpremium",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008_SMALLBUSINESSSERVERPREMIUM
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008.smallbusinessserverpremium", "redef.OS.2008", "OS", "2008"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.smallbusinessserverpremium", "redef.OS.2008", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.smallbusinessserverpremium", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.smallbusinessserverpremium", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.smallbusinessserverpremium", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.smallbusinessserverpremium", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0F (15) on 6.0. The id adds '.itanium64' while the key ends in
            // 'Itanium'; only the key has to match GetValue.
            AddTestResult(new TestResult("2008_EnterpriseServerItanium",
                "tr.9.2008.enterpriseserver.itanium64",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008_ENTERPRISESERVERITANIUM
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseserver.itanium64", "redef.OS.2008", "OS", "2008"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseserver.itanium64", "redef.OS.2008", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseserver.itanium64", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseserver.itanium64", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseserver.itanium64", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008.enterpriseserver.itanium64", "redef.OS.bit", "bit", _bit));
            #endregion
            #endregion

            #region QUADARIO 2008R2
            // Family entry for 6.1 with Alert status. 'Seven_UnknownEdition' and the SKUs that the
            // 6.1 switch skips (6 and 0x10) land only here, while listed editions also have exact
            // entries whose status can differ, such as Pass for Ultimate.
            AddTestResult(new TestResult("Seven_.*",
                "tr.9.seven",
                TestStatus.Alert,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_SEVEN
                ));
            AddGlobalResult(new ReDefineResult("tr.9.seven", "redef.OS.SEVEN", "OS", "SEVEN"));
            // In this family OSValid is 'Alert', matching the entry's TestStatus, unlike the Fail
            // used throughout the Vista and 2008 groups.
            AddGlobalResult(new ReDefineResult("tr.9.seven", "redef.OS.SEVEN", "OSValid", "Alert"));
            AddGlobalResult(new ReDefineResult("tr.9.seven", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.seven", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.seven", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.seven", "redef.OS.bit", "bit", _bit));

            #region Seven Editions
            // Reached by SKUs 1, 0x1C and 0x47 on 6.1, because the N and E Ultimate variants reuse
            // this key.
            AddTestResult(new TestResult("Seven_Ultimate",
                "tr.9.seven.ultimate",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_SEVEN_ULTIMATE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.seven.ultimate", "redef.OS.SEVEN", "OS", "SEVEN"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.ultimate", "redef.OS.SEVEN", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.ultimate", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.ultimate", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.ultimate", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.ultimate", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 2 on 6.1 and registered with Alert, while Home Premium is registered
            // with Pass.
            AddTestResult(new TestResult("Seven_HomeBasic",
                "tr.9.seven.homebasic",
                TestStatus.Alert,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_SEVEN_HOMEBASIC
                ));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasic", "redef.OS.SEVEN", "OS", "SEVEN"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasic", "redef.OS.SEVEN", "OSValid", "Alert"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasic", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasic", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasic", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasic", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 3 on 6.1 when _bit is anything but '64'.
            AddTestResult(new TestResult("Seven_HomeBasicPremium",
                "tr.9.seven.homebasicpremium",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_SEVEN_HOMEBASICPREMIUM
                ));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicpremium", "redef.OS.SEVEN", "OS", "SEVEN"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicpremium", "redef.OS.SEVEN", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicpremium", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicpremium", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicpremium", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicpremium", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 3 on 6.1 when _bit is exactly '64'. This is the only key in the list
            // whose choice depends on the width before Windows 10.
            AddTestResult(new TestResult("Seven_HomeBasicPremium64",
                "tr.9.seven.homebasicpremium64",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_SEVEN_HOMEBASICPREMIUM64
                ));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicpremium64", "redef.OS.SEVEN", "OS", "SEVEN"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicpremium64", "redef.OS.SEVEN", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicpremium64", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicpremium64", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicpremium64", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicpremium64", "redef.OS.bit", "bit", _bit));

            // Reached by SKUs 4, 0x1B and 0x46 on 6.1.
            AddTestResult(new TestResult("Seven_Enterprise",
                "tr.9.seven.enterprise",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_SEVEN_ENTERPRISE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.seven.enterprise", "redef.OS.SEVEN", "OS", "SEVEN"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.enterprise", "redef.OS.SEVEN", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.enterprise", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.enterprise", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.enterprise", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.enterprise", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 5 on 6.1 and registered with Alert, like plain Home Basic.
            AddTestResult(new TestResult("Seven_HomeBasicN",
                "tr.9.seven.homebasicN",
                TestStatus.Alert,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_SEVEN_HOMEBASICN
                ));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicN", "redef.OS.SEVEN", "OS", "SEVEN"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicN", "redef.OS.SEVEN", "OSValid", "Alert"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicN", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicN", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicN", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.homebasicN", "redef.OS.bit", "bit", _bit));

            // Reached by SKUs 0x30, 0x31 and 0x45 (48, 49, 69) on 6.1.
            AddTestResult(new TestResult("Seven_Pro",
                "tr.9.seven.pro",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_SEVEN_PRO
                ));
            AddGlobalResult(new ReDefineResult("tr.9.seven.pro", "redef.OS.SEVEN", "OS", "SEVEN"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.pro", "redef.OS.SEVEN", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.pro", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.pro", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.pro", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.pro", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0B (11) on 6.1 and registered with Alert.
            AddTestResult(new TestResult("Seven_Starter",
                "tr.9.seven.starter",
                TestStatus.Alert,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_SEVEN_STARTER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.seven.starter", "redef.OS.SEVEN", "OS", "SEVEN"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.starter", "redef.OS.SEVEN", "OSValid", "Alert"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.starter", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.starter", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.starter", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.seven.starter", "redef.OS.bit", "bit", _bit));

            // The '2008R2_' keys come from the 6.1 branch, so they sit in this region with the
            // 'Seven_' keys. Most of them are registered with Pass.
            AddTestResult(new TestResult("2008R2_StandardServer",
                "tr.9.2008r2.standardserver",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008R2_STANDARDSERVER
                ));
            // The OS value here is '2008R2', while the redefinition id is shared with the 2008
            // groups; ids and values are set independently.
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.standardserver", "redef.OS.2008", "OS", "2008R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.standardserver", "redef.OS.2008", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.standardserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.standardserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.standardserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.standardserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 8 on 6.1.
            AddTestResult(new TestResult("2008R2_DatacenterServer",
                "tr.9.2008r2.datacenterserver",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008R2_DATACENTERSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.datacenterserver", "redef.OS.2008", "OS", "2008R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.datacenterserver", "redef.OS.2008", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.datacenterserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.datacenterserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.datacenterserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.datacenterserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 9 on 6.1. On this version SKU 0x18 gives a different key with a
            // different status.
            AddTestResult(new TestResult("2008R2_SmallBusinessServer",
                "tr.9.2008r2.smallbusinessserver",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008R2_SMALLBUSINESSSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.smallbusinessserver", "redef.OS.2008", "OS", "2008R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.smallbusinessserver", "redef.OS.2008", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.smallbusinessserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.smallbusinessserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.smallbusinessserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.smallbusinessserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0A (10) on 6.1.
            AddTestResult(new TestResult("2008R2_EnterpriseServer",
                "tr.9.2008r2.enterpriseserver",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008R2_ENTERPRISESERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseserver", "redef.OS.2008", "OS", "2008R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseserver", "redef.OS.2008", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0C (12) on 6.1.
            AddTestResult(new TestResult("2008R2_DatacenterServerCore",
                "tr.9.2008r2.datacenterservercore",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008R2_DATACENTERSERVERCORE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.datacenterservercore", "redef.OS.2008", "OS", "2008R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.datacenterservercore", "redef.OS.2008", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.datacenterservercore", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.datacenterservercore", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.datacenterservercore", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.datacenterservercore", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0D (13) on 6.1.
            AddTestResult(new TestResult("2008R2_StandardServerCore",
                "tr.9.2008r2.standardservercore",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008R2_STANDARDSERVERCORE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.standardservercore", "redef.OS.2008", "OS", "2008R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.standardservercore", "redef.OS.2008", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.standardservercore", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.standardservercore", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.standardservercore", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.standardservercore", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0E (14) on 6.1.
            AddTestResult(new TestResult("2008R2_EnterpriseServerCore",
                "tr.9.2008r2.enterpriseservercore",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008R2_ENTERPRISESERVERCORE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseservercore", "redef.OS.2008", "OS", "2008R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseservercore", "redef.OS.2008", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseservercore", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseservercore", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseservercore", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseservercore", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x11 (17) on 6.1.
            AddTestResult(new TestResult("2008R2_WebServer",
                "tr.9.2008r2.webserver",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008R2_WEBSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.webserver", "redef.OS.2008", "OS", "2008R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.webserver", "redef.OS.2008", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.webserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.webserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.webserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.webserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x12 (18) on 6.1.
            AddTestResult(new TestResult("2008R2_ClusterServer",
                "tr.9.2008r2.clusterserver",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008R2_CLUSTERSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.clusterserver", "redef.OS.2008", "OS", "2008R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.clusterserver", "redef.OS.2008", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.clusterserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.clusterserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.clusterserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.clusterserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x13 (19) on 6.1.
            AddTestResult(new TestResult("2008R2_HomeServer",
                "tr.9.2008r2.homeserver",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008R2_HOMESERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.homeserver", "redef.OS.2008", "OS", "2008R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.homeserver", "redef.OS.2008", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.homeserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.homeserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.homeserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.homeserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x14 (20) on 6.1; the three storage keys that follow use 0x15 to
            // 0x17.
            AddTestResult(new TestResult("2008R2_StorageExpressServer",
                "tr.9.2008r2.storageexpressserver",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008R2_STORAGEEXPRESSSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageexpressserver", "redef.OS.2008", "OS", "2008R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageexpressserver", "redef.OS.2008", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageexpressserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageexpressserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageexpressserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageexpressserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x15 (21) on 6.1.
            AddTestResult(new TestResult("2008R2_StorageStandardServer",
                "tr.9.2008r2.storagestandardserver",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008R2_STORAGESTANDARDSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storagestandardserver", "redef.OS.2008", "OS", "2008R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storagestandardserver", "redef.OS.2008", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storagestandardserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storagestandardserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storagestandardserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storagestandardserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x16 (22) on 6.1.
            AddTestResult(new TestResult("2008R2_StorageWorkgroupServer",
                "tr.9.2008r2.storageworkgroupserver",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008R2_STORAGEWORKGROUPSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageworkgroupserver", "redef.OS.2008", "OS", "2008R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageworkgroupserver", "redef.OS.2008", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageworkgroupserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageworkgroupserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageworkgroupserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageworkgroupserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x17 (23) on 6.1.
            AddTestResult(new TestResult("2008R2_StorageEnterpriseServer",
                "tr.9.2008r2.storageenterpriseserver",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008R2_STORAGEENTERPRISESERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageenterpriseserver", "redef.OS.2008", "OS", "2008R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageenterpriseserver", "redef.OS.2008", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageenterpriseserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageenterpriseserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageenterpriseserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.storageenterpriseserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0F (15) on 6.1. It is one of the two '2008R2_' keys registered
            // with Fail, so changing its status also means changing the OSValid text below.
            AddTestResult(new TestResult("2008R2_EnterpriseServerItanium",
                "tr.9.2008r2.enterpriseserver.itanium64",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008R2_ENTERPRISESERVERITANIUM
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseserver.itanium64", "redef.OS.2008", "OS", "2008R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseserver.itanium64", "redef.OS.2008", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseserver.itanium64", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseserver.itanium64", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseserver.itanium64", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.enterpriseserver.itanium64", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x18 (24) on 6.1 and registered with Fail, unlike the other small
            // business keys of this version.
            AddTestResult(new TestResult("2008R2_ServerForSmallBusiness",
                "tr.9.2008r2.serverforsmallbusiness",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008R2_SERVERFORSMALLBUSINESS
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.serverforsmallbusiness", "redef.OS.2008", "OS", "2008R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.serverforsmallbusiness", "redef.OS.2008", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.serverforsmallbusiness", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.serverforsmallbusiness", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.serverforsmallbusiness", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.serverforsmallbusiness", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x19 (25) on 6.1 and registered with Pass.
            AddTestResult(new TestResult("2008R2_SmallBusinessServerPremium",
                "tr.9.2008r2.smallbusinessserverpremium",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2008R2_SMALLBUSINESSSERVERPREMIUM
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.smallbusinessserverpremium", "redef.OS.2008", "OS", "2008R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.smallbusinessserverpremium", "redef.OS.2008", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.smallbusinessserverpremium", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.smallbusinessserverpremium", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.smallbusinessserverpremium", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2008r2.smallbusinessserverpremium", "redef.OS.bit", "bit", _bit));
            #endregion
            #endregion

            #region QUADARIO 2012
            // Family entry for the 'Eight_' keys. 'EightOne_' keys do not begin with 'Eight_'
            // because 'One' sits between 'Eight' and the underscore, so the 6.3 keys have their
            // own family entry further down.
            AddTestResult(new TestResult("Eight_.*",
                "tr.9.eight",
                TestStatus.Alert,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_EIGHT
                ));
            AddGlobalResult(new ReDefineResult("tr.9.eight", "redef.OS.EIGHT", "OS", "EIGHT"));
            AddGlobalResult(new ReDefineResult("tr.9.eight", "redef.OS.EIGHT", "Alert", "Alert"));
            AddGlobalResult(new ReDefineResult("tr.9.eight", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.eight", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.eight", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.eight", "redef.OS.bit", "bit", _bit));

            // Produced for 6.2 when the SKU matches no case. Its key starts with 'EightOr', not
            // 'Eight_', so this exact entry is the one that names it.
            AddTestResult(new TestResult("EightOrServer2012_UnknownEdition",
                "tr.9.eight_2012.unknown",
                TestStatus.Alert,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_EIGHTORSERVER2012_UNKNOWN
               ));
            AddGlobalResult(new ReDefineResult("tr.9.eight_2012.unknown", "redef.OS.EIGHT", "OS", "EIGHT"));
            AddGlobalResult(new ReDefineResult("tr.9.eight_2012.unknown", "redef.OS.EIGHT", "OSValid", "Alert"));
            AddGlobalResult(new ReDefineResult("tr.9.eight_2012.unknown", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.eight_2012.unknown", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.eight_2012.unknown", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.eight_2012.unknown", "redef.OS.bit", "bit", _bit));

            // Reached by SKUs 4, 0x46 and 0x1B on 6.2. The N variant differs only in the
            // 'nEdition' variable, not in the key.
            AddTestResult(new TestResult("Eight_Enterprise",
                "tr.9.eight.enterprise",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_EIGHT_ENTERPRISE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.eight.enterprise", "redef.OS.EIGHT", "OS", "EIGHT"));
            AddGlobalResult(new ReDefineResult("tr.9.eight.enterprise", "redef.OS.EIGHT", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.eight.enterprise", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.eight.enterprise", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.eight.enterprise", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.eight.enterprise", "redef.OS.bit", "bit", _bit));

            // Reached by SKUs 0x30, 0x31 and 0x45 on 6.2, and registered with Pass.
            AddTestResult(new TestResult("Eight_Pro",
                "tr.9.eight.pro",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_EIGHT_PRO
                ));
            AddGlobalResult(new ReDefineResult("tr.9.eight.pro", "redef.OS.EIGHT", "OS", "EIGHT"));
            AddGlobalResult(new ReDefineResult("tr.9.eight.pro", "redef.OS.EIGHT", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.eight.pro", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.eight.pro", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.eight.pro", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.eight.pro", "redef.OS.bit", "bit", _bit));

            // Reached by SKUs 0x62 and 0x65 (98 and 101) on 6.2.
            AddTestResult(new TestResult("Eight_Core",
                "tr.9.eight.core",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_EIGHT_CORE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.eight.core", "redef.OS.EIGHT", "OS", "EIGHT"));
            AddGlobalResult(new ReDefineResult("tr.9.eight.core", "redef.OS.EIGHT", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.eight.core", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.eight.core", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.eight.core", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.eight.core", "redef.OS.bit", "bit", _bit));

            // The '2012_' server keys from 6.2 are all registered with Fail and OS '2012'.
            // Example: SKU 7 on a 6.2 version leads here.
            AddTestResult(new TestResult("2012_StandardServer",
                "tr.9.2012.standardserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012_STANDARDSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012.standardserver", "redef.OS.2012", "OS", "2012"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.standardserver", "redef.OS.2012", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.standardserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.standardserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.standardserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.standardserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 8 on 6.2.
            AddTestResult(new TestResult("2012_DatacenterServer",
                "tr.9.2012.datacenterserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012_DATACENTERSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012.datacenterserver", "redef.OS.2012", "OS", "2012"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.datacenterserver", "redef.OS.2012", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.datacenterserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.datacenterserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.datacenterserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.datacenterserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 9 on 6.2.
            AddTestResult(new TestResult("2012_SmallBusinessServer",
                "tr.9.2012.smallbusinessserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012_SMALLBUSINESSSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012.smallbusinessserver", "redef.OS.2012", "OS", "2012"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.smallbusinessserver", "redef.OS.2012", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.smallbusinessserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.smallbusinessserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.smallbusinessserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.smallbusinessserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0A (10) on 6.2.
            AddTestResult(new TestResult("2012_EnterpriseServer",
                "tr.9.2012.enterpriseserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012_ENTERPRISESERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseserver", "redef.OS.2012", "OS", "2012"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseserver", "redef.OS.2012", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0C (12) on 6.2.
            AddTestResult(new TestResult("2012_DatacenterServerCore",
                "tr.9.2012.datacenterservercore",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012_DATACENTERSERVERCORE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012.datacenterservercore", "redef.OS.2012", "OS", "2012"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.datacenterservercore", "redef.OS.2012", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.datacenterservercore", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.datacenterservercore", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.datacenterservercore", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.datacenterservercore", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0D (13) on 6.2.
            AddTestResult(new TestResult("2012_StandardServerCore",
                "tr.9.2012.standardservercore",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012_STANDARDSERVERCORE
               ));
            AddGlobalResult(new ReDefineResult("tr.9.2012.standardservercore", "redef.OS.2012", "OS", "2012"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.standardservercore", "redef.OS.2012", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.standardservercore", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.standardservercore", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.standardservercore", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.standardservercore", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0E (14) on 6.2.
            AddTestResult(new TestResult("2012_EnterpriseServerCore",
                "tr.9.2012.enterpriseservercore",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012_ENTERPRISESERVERCORE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseservercore", "redef.OS.2012", "OS", "2012"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseservercore", "redef.OS.2012", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseservercore", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseservercore", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseservercore", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseservercore", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x11 (17) on 6.2.
            AddTestResult(new TestResult("2012_WebServer",
                "tr.9.2012.webserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012_WEBSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012.webserver", "redef.OS.2012", "OS", "2012"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.webserver", "redef.OS.2012", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.webserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.webserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.webserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.webserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x12 (18) on 6.2.
            AddTestResult(new TestResult("2012_ClusterServer",
                "tr.9.2012.clusterserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012_CLUSTERSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012.clusterserver", "redef.OS.2012", "OS", "2012"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.clusterserver", "redef.OS.2012", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.clusterserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.clusterserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.clusterserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.clusterserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x13 (19) on 6.2.
            AddTestResult(new TestResult("2012_HomeServer",
                "tr.9.2012.homeserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012_HOMESERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012.homeserver", "redef.OS.2012", "OS", "2012"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.homeserver", "redef.OS.2012", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.homeserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.homeserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.homeserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.homeserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x14 (20) on 6.2; the other storage keys follow for 0x15 to 0x17.
            AddTestResult(new TestResult("2012_StorageExpressServer",
                "tr.9.2012.storageexpressserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012_STORAGEEXPRESSSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageexpressserver", "redef.OS.2012", "OS", "2012"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageexpressserver", "redef.OS.2012", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageexpressserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageexpressserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageexpressserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageexpressserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x15 (21) on 6.2.
            AddTestResult(new TestResult("2012_StorageStandardServer",
                "tr.9.2012.storagestandardserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012_STORAGESTANDARDSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storagestandardserver", "redef.OS.2012", "OS", "2012"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storagestandardserver", "redef.OS.2012", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storagestandardserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storagestandardserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storagestandardserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storagestandardserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x16 (22) on 6.2.
            AddTestResult(new TestResult("2012_StorageWorkgroupServer",
                "tr.9.2012.storageworkgroupserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012_STORAGEWORKGROUPSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageworkgroupserver", "redef.OS.2012", "OS", "2012"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageworkgroupserver", "redef.OS.2012", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageworkgroupserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageworkgroupserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageworkgroupserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageworkgroupserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x17 (23) on 6.2.
            AddTestResult(new TestResult("2012_StorageEnterpriseServer",
                "tr.9.2012.storageenterpriseserver",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012_STORAGEENTERPRISESERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageenterpriseserver", "redef.OS.2012", "OS", "2012"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageenterpriseserver", "redef.OS.2012", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageenterpriseserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageenterpriseserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageenterpriseserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.storageenterpriseserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0F (15) on 6.2.
            AddTestResult(new TestResult("2012_EnterpriseServerItanium",
                "tr.9.2012.enterpriseserver.itanium64",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012_ENTERPRISESERVERITANIUM
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseserver.itanium64", "redef.OS.2012", "OS", "2012"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseserver.itanium64", "redef.OS.2012", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseserver.itanium64", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseserver.itanium64", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseserver.itanium64", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.enterpriseserver.itanium64", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x18 (24) on 6.2.
            AddTestResult(new TestResult("2012_ServerForSmallBusiness",
                "tr.9.2012.serverforsmallbusiness",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012_SERVERFORSMALLBUSINESS
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012.serverforsmallbusiness", "redef.OS.2012", "OS", "2012"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.serverforsmallbusiness", "redef.OS.2012", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.serverforsmallbusiness", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.serverforsmallbusiness", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.serverforsmallbusiness", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.serverforsmallbusiness", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x19 (25) on 6.2, the last '2012_' key.
            AddTestResult(new TestResult("2012_SmallBusinessServerPremium",
                "tr.9.2012.smallbusinessserverpremium",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012_SMALLBUSINESSSERVERPREMIUM
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012.smallbusinessserverpremium", "redef.OS.2012", "OS", "2012"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.smallbusinessserverpremium", "redef.OS.2012", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.smallbusinessserverpremium", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.smallbusinessserverpremium", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.smallbusinessserverpremium", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012.smallbusinessserverpremium", "redef.OS.bit", "bit", _bit));
            #endregion

            #region QUADARIO 2012R2
            // Family entry for the 'EightOne_' keys from 6.3. The 6.3 default key starts with
            // 'EightOneOr', not 'EightOne_', so it needs the exact entry that follows.
            AddTestResult(new TestResult("EightOne_.*",
                "tr.9.eightOne",
                TestStatus.Alert,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_EIGHTONE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne", "redef.OS.EIGHTONE", "OS", "EIGHTONE"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne", "redef.OS.EIGHTONE", "Alert", "Alert"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne", "redef.OS.bit", "bit", _bit));

            // Produced for 6.3 when the SKU matches no case, with Alert status.
            AddTestResult(new TestResult("EightOneOrServer2012R2_UnknownEdition",
                "tr.9.eightOne_2012R2.unknown",
                TestStatus.Alert,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_EIGHTONEORSERVER2012R2_UNKNOWN
               ));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne_2012R2.unknown", "redef.OS.EIGHTONE", "OS", "EIGHTONE"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne_2012R2.unknown", "redef.OS.EIGHTONE", "OSValid", "Alert"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne_2012R2.unknown", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne_2012R2.unknown", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne_2012R2.unknown", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne_2012R2.unknown", "redef.OS.bit", "bit", _bit));

            // Reached by SKUs 4, 0x46 and 0x1B on 6.3.
            AddTestResult(new TestResult("EightOne_Enterprise",
                "tr.9.eightOne.enterprise",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_EIGHTONE_ENTERPRISE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.enterprise", "redef.OS.EIGHTONE", "OS", "EIGHTONE"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.enterprise", "redef.OS.EIGHTONE", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.enterprise", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.enterprise", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.enterprise", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.enterprise", "redef.OS.bit", "bit", _bit));

            // Reached by SKUs 0x30 and 0x31 on 6.3. Unlike 6.2, SKU 0x45 does not lead here on
            // 6.3.
            AddTestResult(new TestResult("EightOne_Pro",
                "tr.9.eightOne.pro",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_EIGHTONE_PRO
                ));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.pro", "redef.OS.EIGHTONE", "OS", "EIGHTONE"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.pro", "redef.OS.EIGHTONE", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.pro", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.pro", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.pro", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.pro", "redef.OS.bit", "bit", _bit));

            // Reached by SKUs 0x45, 0x62 and 0x65 on 6.3, since 0x45 shares the Core N body in
            // that switch.
            AddTestResult(new TestResult("EightOne_Core",
                "tr.9.eightOne.core",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_EIGHTONE_CORE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.core", "redef.OS.EIGHTONE", "OS", "EIGHTONE"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.core", "redef.OS.EIGHTONE", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.core", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.core", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.core", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.eightOne.core", "redef.OS.bit", "bit", _bit));

            // 6.3 server keys carry OS '2012R2' and, unlike the '2012_' keys, have mixed statuses.
            // SKU 7 gives this Pass entry.
            AddTestResult(new TestResult("2012R2_StandardServer",
                "tr.9.2012R2.standardserver",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012R2_STANDARDSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.standardserver", "redef.OS.2012R2", "OS", "2012R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.standardserver", "redef.OS.2012R2", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.standardserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.standardserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.standardserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.standardserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 8 on 6.3 and registered with Alert, while Standard is registered
            // with Pass.
            AddTestResult(new TestResult("2012R2_DatacenterServer",
                "tr.9.2012R2.datacenterserver",
                TestStatus.Alert,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012R2_DATACENTERSERVER
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.datacenterserver", "redef.OS.2012R2", "OS", "2012R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.datacenterserver", "redef.OS.2012R2", "OSValid", "Alert"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.datacenterserver", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.datacenterserver", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.datacenterserver", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.datacenterserver", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0C (12) on 6.3, also with Alert.
            AddTestResult(new TestResult("2012R2_DatacenterServerCore",
                "tr.9.2012R2.datacenterservercore",
                TestStatus.Alert,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012R2_DATACENTERSERVERCORE
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.datacenterservercore", "redef.OS.2012R2", "OS", "2012R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.datacenterservercore", "redef.OS.2012R2", "OSValid", "Alert"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.datacenterservercore", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.datacenterservercore", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.datacenterservercore", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.datacenterservercore", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x0D (13) on 6.3, with Pass.
            AddTestResult(new TestResult("2012R2_StandardServerCore",
                "tr.9.2012R2.standardservercore",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012R2_STANDARDSERVERCORE
               ));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.standardservercore", "redef.OS.2012R2", "OS", "2012R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.standardservercore", "redef.OS.2012R2", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.standardservercore", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.standardservercore", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.standardservercore", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.standardservercore", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x21 (33) on 6.3. The key, id and resource name share the same
            // spelling, so any rename must change all three together with the string in GetValue.
            AddTestResult(new TestResult("2012R2_Foudation",
                "tr.9.2012R2.foudation",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012R2_FOUDATION
               ));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.foudation", "redef.OS.2012R2", "OS", "2012R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.foudation", "redef.OS.2012R2", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.foudation", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.foudation", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.foudation", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.foudation", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x32 (50) on 6.3, with Pass.
            AddTestResult(new TestResult("2012R2_Essential",
                "tr.9.2012R2.essential",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012R2_ESSENTIAL
               ));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essential", "redef.OS.2012R2", "OS", "2012R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essential", "redef.OS.2012R2", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essential", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essential", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essential", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essential", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x3B (59) on 6.3.
            AddTestResult(new TestResult("2012R2_EssentialServerManagement",
                "tr.9.2012R2.essentialServerManagement",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012R2_ESSENTIALSERVERMANAGEMENT
               ));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerManagement", "redef.OS.2012R2", "OS", "2012R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerManagement", "redef.OS.2012R2", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerManagement", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerManagement", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerManagement", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerManagement", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x3C (60) on 6.3.
            AddTestResult(new TestResult("2012R2_EssentialServerAdditional",
                "tr.9.2012R2.essentialServerAdditional",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012R2_ESSENTIALSERVERADDITIONAL
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerAdditional", "redef.OS.2012R2", "OS", "2012R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerAdditional", "redef.OS.2012R2", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerAdditional", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerAdditional", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerAdditional", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerAdditional", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x3D (61) on 6.3.
            AddTestResult(new TestResult("2012R2_EssentialServerManagementSVC",
                "tr.9.2012R2.essentialServerManagementSVC",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012R2_ESSENTIALSERVERMANAGEMENTSVC
               ));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerManagementSVC", "redef.OS.2012R2", "OS", "2012R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerManagementSVC", "redef.OS.2012R2", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerManagementSVC", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerManagementSVC", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerManagementSVC", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerManagementSVC", "redef.OS.bit", "bit", _bit));

            // Produced by SKU 0x3E (62) on 6.3, the last 6.3 key.
            AddTestResult(new TestResult("2012R2_EssentialServerAdditionalSVC",
                "tr.9.2012R2.essentialServerAdditionalSVC",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_2012R2_ESSENTIALSERVERADDITIONALSVC
                ));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerAdditionalSVC", "redef.OS.2012R2", "OS", "2012R2"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerAdditionalSVC", "redef.OS.2012R2", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerAdditionalSVC", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerAdditionalSVC", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerAdditionalSVC", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.2012R2.essentialServerAdditionalSVC", "redef.OS.bit", "bit", _bit));
            #endregion

            #region QUADARIO Win10
            // Produced for version 10.0 when _bit is not '32', the edition is Enterprise,
            // Professional or Home, and at least one CommonUtil check is true.
            AddTestResult(new TestResult("Ten_SupportedEdition",
                "tr.9.ten.supportedEdition",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_TEN_SUPPORTED_EDITION
               ));
            // The Windows 10 groups use their own redefinition ids for OS, OSValid and SP instead
            // of the ids shared by the earlier families.
            AddGlobalResult(new ReDefineResult("tr.9.ten.supportedEdition", "redef.OS.Ten_supportedEdition", "OS", "TEN"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.supportedEdition", "redef.OS.Ten_supportedEdition", "OSValid", "Pass"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.supportedEdition", "redef.OS.Ten_supportedEdition", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.supportedEdition", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.supportedEdition", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.supportedEdition", "redef.OS.bit", "bit", _bit));

            // Produced for version 10.0 with a width other than '32' when editionType is empty,
            // that is, for an unlisted SKU or for SKU text 'Unknown'. The CommonUtil checks do not
            // affect this outcome.
            AddTestResult(new TestResult("Ten_UnsupportedEdition",
                "tr.9.ten.unsupportedEdition",
                TestStatus.Alert,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_TEN_UNSUPPORTED_EDITION
               ));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupportedEdition", "redef.OS.Ten_unsupportedEdition", "OS", "TEN"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupportedEdition", "redef.OS.Ten_unsupportedEdition", "OSValid", "Alert"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupportedEdition", "redef.OS.Ten_unsupportedEdition", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupportedEdition", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupportedEdition", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupportedEdition", "redef.OS.bit", "bit", _bit));

            // Produced for version 10.0 whenever _bit is exactly '32', before the edition or the
            // CommonUtil checks are consulted.
            AddTestResult(new TestResult("Ten_Unsupported_32Bit",
                "tr.9.ten.unsupported32BitEdition",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_TEN_UNSUPPORTED_32BIT
               ));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupported32BitEdition", "redef.OS.Ten_unsupportedEdition", "OS", "TEN"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupported32BitEdition", "redef.OS.Ten_unsupportedEdition", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupported32BitEdition", "redef.OS.Ten_unsupportedEdition", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupported32BitEdition", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupported32BitEdition", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupported32BitEdition", "redef.OS.bit", "bit", _bit));

            // A Fail variant for the version-check case, sharing its redefinition ids with the
            // Alert variant below; the two differ in key, status and OSValid.
            AddTestResult(new TestResult("Ten_Fail_UnsupportEikonVersion",
                "tr.9.ten.unsupportedEikonVersion",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_TEN_SUPPORTED_EDITION
               ));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupportedEikonVersion", "redef.OS.Ten_unsupportedEikonVersion", "OS", "TEN"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupportedEikonVersion", "redef.OS.Ten_unsupportedEikonVersion", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupportedEikonVersion", "redef.OS.Ten_unsupportedEikonVersion", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupportedEikonVersion", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupportedEikonVersion", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.unsupportedEikonVersion", "redef.OS.bit", "bit", _bit));

            // Produced for version 10.0 with a width other than '32' and a listed edition when all
            // three CommonUtil checks are false. It uses the same description resource as the
            // supported-edition entry, so the two share message text and differ in status.
            AddTestResult(new TestResult("Ten_Alert_UnsupportEikonVersion",
                "tr.9.ten.alertUnsupportedEikonVersion",
                TestStatus.Alert,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_TEN_SUPPORTED_EDITION
               ));
            AddGlobalResult(new ReDefineResult("tr.9.ten.alertUnsupportedEikonVersion", "redef.OS.Ten_unsupportedEikonVersion", "OS", "TEN"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.alertUnsupportedEikonVersion", "redef.OS.Ten_unsupportedEikonVersion", "OSValid", "Alert"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.alertUnsupportedEikonVersion", "redef.OS.Ten_unsupportedEikonVersion", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.alertUnsupportedEikonVersion", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.alertUnsupportedEikonVersion", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.ten.alertUnsupportedEikonVersion", "redef.OS.bit", "bit", _bit));
            #endregion

            // Registered with Fail and the OS value 'unknown'. When no branch matches, GetValue
            // leaves the raw version text, such as '6.4.9841', in RawValue, and that text equals
            // none of the named keys above.
            AddTestResult(new TestResult("*",
                "tr.9.unknown",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_9_UNKNOWN
               ));
            AddGlobalResult(new ReDefineResult("tr.9.unknown", "redef.OS.unknown", "OS", "unknown"));
            AddGlobalResult(new ReDefineResult("tr.9.unknown", "redef.OS.unknown", "OSValid", "Fail"));
            AddGlobalResult(new ReDefineResult("tr.9.unknown", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.9.unknown", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.9.unknown", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.9.unknown", "redef.OS.bit", "bit", _bit));

            // Paired with the missing-caption exit in GetValue, which sets RawValue to this exact
            // key. It is the one result that reports a data failure, and it uses Alert rather than
            // Fail.
            AddTestResult(new TestResult("unableToRetrieveDataError",
                "tr.error.unable_to_retrieve_data",
                TestStatus.Alert,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA
               ));
            AddGlobalResult(new ReDefineResult("tr.error.unable_to_retrieve_data", "redef.OS.unknown", "OS", "unknown"));
            // The OS redefinition id is the same as in the unknown-version group, but OSValid here
            // is 'Alert' to match this entry's status.
            AddGlobalResult(new ReDefineResult("tr.error.unable_to_retrieve_data", "redef.OS.unknown", "OSValid", "Alert"));
            AddGlobalResult(new ReDefineResult("tr.error.unable_to_retrieve_data", "redef.9.10.vistasp0", "SP", "0"));
            AddGlobalResult(new ReDefineResult("tr.error.unable_to_retrieve_data", "redef.9.4.1gb", "minMemory", "4294967296"));
            AddGlobalResult(new ReDefineResult("tr.error.unable_to_retrieve_data", "redef.9.3.2_4ghz", "cpuSpeed", "2400"));
            AddGlobalResult(new ReDefineResult("tr.error.unable_to_retrieve_data", "redef.OS.bit", "bit", _bit));
        }
        #endregion
    }
}
