namespace QUADARIO.SystemTest.Messages {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Messages {
        
        /// <summary>
        ///   Looks up a localized string similar to WORD is not installed..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_136_WORD_NOT_INSTALLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_136_WORD_NOT_INSTALLED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to WORD version is supported.
        ///        Path is exist in Registry..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_136_WORD_SUPPORTED_NOT_FOUND {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_136_WORD_SUPPORTED_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to WORD version is UNKNOWN.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_136_WORD_UNKNOWN {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_136_WORD_UNKNOWN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to POWERPOINT 2007 is installed..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_137_POWERPOINT_2007 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_137_POWERPOINT_2007", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to POWERPOINT 2010 is installed..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_137_POWERPOINT_2010 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_137_POWERPOINT_2010", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to POWERPOINT 2013 is installed..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_137_POWERPOINT_2013 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_137_POWERPOINT_2013", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to POWERPOINT is not installed..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_137_POWERPOINT_NOT_INSTALLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_137_POWERPOINT_NOT_INSTALLED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to POWERPOINT version is supported.
        ///        Path is exist in Registry..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_137_POWERPOINT_SUPPORTED_NOT_FOUND {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_137_POWERPOINT_SUPPORTED_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to POWERPOINT version is UNKNOWN.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_137_POWERPOINT_UNKNOWN {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_137_POWERPOINT_UNKNOWN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to .NET Framework&apos;s version numbers v1.1.4322, v1.0.3705.. NGEN can execute in this environment..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_16_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_16_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to .NET Framework&apos;s version numbers v1.1.4322, v1.0.3705 or later. NGEN cannot execute in this environment..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_16_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_16_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set a Registory some values..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_16_3 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_16_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Excel is not installed..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_17_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_17_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This OS Version is not supported..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_17_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_17_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Excel version is supported..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_17_3 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_17_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Worksheet is not empty. Test data was set..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_18_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_18_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Worksheet is empty. Test data was not set..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_18_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_18_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is one or more parent subkeys. Access OK..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_26_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_26_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is no parent subkey that can be accessed..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_26_3 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_26_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is no parent subkey that can be accessed. Access NG..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_26_4 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_26_4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Key is not found..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_26_5 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_26_5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ハードウェア情報を取得できないため検証項目を確認できませんでした。.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_27_NOT_DETERMINED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_27_NOT_DETERMINED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PC メモリは 2048MB 以上（推奨）のため、メモリ検証OK。.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_27_VALUE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_27_VALUE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ポート 900 にて他のアプリケーションはバインド済みです。.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_28_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_28_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ポート 900 はバインド可能です。.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_28_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_28_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ERROR (COMException).
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_29_ERROR {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_29_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft C++ runtime DLL MSVCR80.dll is not installed.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_29_NOT_INSTALLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_29_NOT_INSTALLED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SXS (Side-by-Side) is not available or the file is out of date..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_29_SXS {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_29_SXS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version UNKNOWN.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_29_UNKNOWN {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_29_UNKNOWN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft C++ runtime DLL MSVCR80.dll is available and DLL file is correct version.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_29_VALID {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_29_VALID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XML Parse Error (line : {3}, position : {4}) in Operation Parameters Conditions[{0}] Parameters[{1}] : {2}.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_32_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_32_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XML Namespace Error (line : {3}, position : {4}) in Operation Parameters Conditions[{0}] Parameters[{1}] : {2}.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_32_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_32_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {2} in section of Operation Parameters Conditions[{0}] Parameters[{1}].
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_32_3 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_32_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Total physical memory size : {0} MB =&gt; OK.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_35_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_35_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Total physical memory size : {0} MB =&gt; NG.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_35_3 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_35_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Total physical memory size : {0} MB =&gt; Not Determine OK.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_35_4 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_35_4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel 2000 is available and DLL file is correct version.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2000 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2000", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Microsoft Excel 2003 Service Pack 0 is not available.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2003SP0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2003SP0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft DCOM Hotfix KB907417 is required when Microsoft Excel is set to use Activeate as a Service..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2003SP0_KB907417 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2003SP0_KB907417", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel 2003 Service Pack 1 is not available.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2003SP1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2003SP1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft DCOM Hotfix KB907417 is required when Microsoft Excel is set to use Activeate as a Service.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2003SP1_KB907417 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2003SP1_KB907417", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel 2003 Service Pack 2 is not available.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2003SP2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2003SP2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft DCOM Hotfix KB907417 is required when Microsoft Excel is set to use Activeate as a Service.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2003SP2_KB907417 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2003SP2_KB907417", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel 2003 Service Pack 3 is not available.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2003SP3 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2003SP3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft DCOM Hotfix KB907417 is required when Microsoft Excel is set to use Activeate as a Service.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2003SP3_KB907417 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2003SP3_KB907417", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel 2007 Service Pack 0 is not available.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2007SP0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2007SP0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft 2007 Office System Hotfix KB968863 is required when Microsoft Excel is set to use Activeate as a Service.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2007SP0_KB968863 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2007SP0_KB968863", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel 2007 Service Pack 1 is not available.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2007SP1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2007SP1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft 2007 Office System Hotfix KB968863 is required when Microsoft Excel is set to use Activeate as a Service.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2007SP1_KB968863 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2007SP1_KB968863", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel 2007 Service Pack 2 is not available.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2007SP2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2007SP2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft 2007 Office System Hotfix KB2345035 is required when Microsoft Excel is set to use Activeate as a Service.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2007SP2_KB2345035 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2007SP2_KB2345035", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft 2007 Office System Hotfix KB968863 is required when Microsoft Excel is set to use Activeate as a Service.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2007SP2_KB968863 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2007SP2_KB968863", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel 2007 Service Pack 3 is available and DLL file is correct version.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2007SP3 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2007SP3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel 2010 x64 Service Pack 0 is not available.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2010X64SP0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2010X64SP0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Office system 2010 Hotfix KB2405840 is required when Microsoft Excel 2010 is set to use Activeate as a Service.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2010X64SP0_KB2405840 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2010X64SP0_KB2405840", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel 2010 x64 Service Pack 1 is not available.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2010X64SP1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2010X64SP1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel 2010 x64 Service Pack 3 is available and DLL file is correct version.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2010X64SP2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2010X64SP2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel 2010 x86 Service Pack 0 is not available.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2010X86SP0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2010X86SP0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Office system 2010 Hotfix KB2405840 is required when Microsoft Excel 2010 is set to use Activeate as a Service..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2010X86SP0_KB2405840 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2010X86SP0_KB2405840", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel 2010 x86 Service Pack 1 is not available.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2010X86SP1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2010X86SP1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel 2010 x86 Service Pack 3 is available and DLL file is correct version.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2010X86SP2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2010X86SP2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel 2013 x64 Service Pack 0 is not available.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2013X64SP0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2013X64SP0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Office system 2013 Hotfix KB2597986 is required when Microsoft Excel 2013 is set to use Activeate as a Service.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2013X64SP0_KB2597986 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2013X64SP0_KB2597986", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel 2013 x86 Service Pack 0 is not available.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2013X86SP0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2013X86SP0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Office system 2013 Hotfix KB2597986 is required when Microsoft Excel 2013 is set to use Activeate as a Service.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2013X86SP0_KB2597986 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_2013X86SP0_KB2597986", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Excel is not installed..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_NOT_INSTALLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_NOT_INSTALLED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Excel version is supported.
        ///        Path is exist in Registry. Some component may not be correct version..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_SUPPORTED_NOT_FOUND {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_SUPPORTED_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SXS (Siede-by-Side) is not available or the file is out of date..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_SXS {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_SXS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version UNKNOWN.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_UNKNOWN {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_UNKNOWN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel XP is available and DLL file is correct version.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_XP {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_XP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to インストールされている .NET Framework は version 4.0 Client Profile です。.NET Framework version 3.5 SP1 にダウングレードされます。.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_37_DEFAULT {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_37_DEFAULT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to インストールされている .NET Framework は version 4.0 Client Profile です。.NET Framework version 3.5 SP1 にダウングレードされます。 Desktop API for .NET 8.7.0 を利用するには Microsoft .NET Framework 3.5 SP1 のインストールが必須です。のでこの問題により機能追加される可能性があります。.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_37_PROMPT {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_37_PROMPT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A obsolete rdpdd.dll was found. Please contact to system administrator whether a file exists in a Non-Configure.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_61_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_61_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Local Administoratos group was found..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_69_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_69_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Local Administrators group was not found..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_69_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_69_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OS VERSION is empty.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_EMPTY {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_EMPTY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 1.00 Microsoft Windows Installer 1.0.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_00 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_00", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 1.00 MSI PSW 5104.0.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_00_5104_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_00_5104_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 1.10.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 1.10 Microsoft Windows XP 1029.0.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_10_1029_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_10_1029_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 1.1 or v1.10, Microsoft Windows Installer 1.1.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_11 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_11", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version1.10 Microsoft Windows XP SP1 1314.0.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_11_1314_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_11_1314_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version1.1 Microsoft Windows XP SP1 2405.0.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_11_2405_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_11_2405_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 1.20 or v2.0, Microsoft Windows Installer 2.0..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_20 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_20", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 1.20 Microsoft Windows XP SP2 1410.0.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_20_1410_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_20_1410_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 1.20 Microsoft Windows Server System 1827.0.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_20_1827_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_20_1827_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 1.20 Microsoft Windows XP SP1 2405.0.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_20_2405_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_1_20_2405_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 2.0, Microsoft Windows Installer 3.0.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_2_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_2_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 2.0 Microsoft Windows XP 2600.0.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_2_0_2600_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_2_0_2600_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 2.0 Microsoft Windows XP SP2 2600.1.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_2_0_2600_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_2_0_2600_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 2.0 Microsoft Windows XP SP3 2600.1183.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_2_0_2600_1183 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_2_0_2600_1183", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 2.0 Microsoft Windows XP SP2 2600.2.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_2_0_2600_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_2_0_2600_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 2.0 Microsoft Windows Server 2003 3790.0.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_2_0_3790_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_2_0_3790_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 3.0 or v3.1, Microsoft Windows Installer 3.1.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_3_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_3_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 3.0 Microsoft Windows XP SP3 2180.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_3_0_3790_2180 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_3_0_3790_2180", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 3.1, Microsoft Windows Installer 4.0.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_3_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_3_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 3.1 Microsoft Windows Vista 4000.1823.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_3_1_4000_1823 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_3_1_4000_1823", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 3.1 Microsoft Windows Vista 4000.1830.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_3_1_4000_1830 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_3_1_4000_1830", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 3.1 Microsoft Windows Vista 4000.2435.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_3_1_4000_2435 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_3_1_4000_2435", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 4.0 or v4.1, Microsoft Windows Installer 4.5..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_4_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_4_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 4.0 Microsoft Windows Server 2008 6000.16386.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_4_0_6000_16386 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_4_0_6000_16386", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 4.1, Microsoft Windows Installer 4.5..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_4_5 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_4_5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version 4.5 or v5.0, Microsoft Windows Installer 5.0.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSI_5_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSI_5_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version[{0}] is not supported..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSIVersionNotSupported {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSIVersionNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSI Version[{0}] is available and it is supported..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_MSIVersionSupported {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_MSIVersionSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This OS is not supported.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_OSNotSupported {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_OSNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OS VERSION is UNKNOWN.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_7_UNKNOWN {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_7_UNKNOWN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft .NET Framework 3.5 is available..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_70_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_70_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft .NET Framework 3.5 Service Pack 1 is not available..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_70_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_70_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft ODBC 3.5 is available..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_71_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_71_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft ODBC 3.0 is not available..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_71_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_71_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft OLE DB Service 2.6 is avaliable and DLL file is correct version..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_72_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_72_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft OLE DB Service 2.6 is not avaliable..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_72_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_72_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSXML service is available..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_79_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_79_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft XML Notation OS Version is MSXML 5..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_79_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_79_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft XML Notation OS Version is MSXML 6..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_79_3 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_79_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft XML Notation OS Version is MSXML 4..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_79_4 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_79_4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Microsoft XML Notation OS Version is MSXML 3 SP7.
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_79_5 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_79_5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft XML Notation OS Version is MSXML 2 SP2..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_79_6 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_79_6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MSXML service is not available..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_79_7 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_79_7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to rdpdd.dll or rdpdd_a.dll does not exist. DLL File may not have the Correct version..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_86_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_86_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to rdpdd.dll or rdpdd_a.dll is found..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_86_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_86_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OPCEnum COM object is not correctly registered. Registry Key may not exist..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_87_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_87_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OPCEnum COM object is correctly registered..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_87_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_87_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OPCEnum COM object is correctly registered..
        /// </summary>
        public static string TESTMSG_RUN_DESCRIPTION_TO_87_3 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_87_3", resourceCulture);
            }
        }
    }
}
