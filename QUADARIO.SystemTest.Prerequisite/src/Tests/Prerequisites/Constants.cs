namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    /// <summary>
    /// Result ids of the Word version test, named like the PowerPoint ones ("tr.137.powerpoint.*").
    /// </summary>
    public static class Constants
    {
        public const string TR_136_WORD_NOT_INSTALLED = "tr.136.word.not_installed";
        public const string TR_136_WORD_OLDER_9 = "tr.136.word.old9";
        public const string TR_136_WORD_OLDER_10 = "tr.136.word.old10";
        public const string TR_136_WORD_2003 = "tr.136.word.old11";
        public const string TR_136_WORD_2007 = "tr.136.word.2007";
        public const string TR_136_WORD_2007_SP1 = "tr.136.word.2007.sp1";
        public const string TR_136_WORD_2007_SP2 = "tr.136.word.2007.sp2";
        public const string TR_136_WORD_2007_SP3 = "tr.136.word.2007.sp3";
        public const string TR_136_WORD_2010_X86 = "tr.136.word.x86.2010";
        public const string TR_136_WORD_2010_X86_SP1 = "tr.136.word.x86.2010.sp1";
        public const string TR_136_WORD_2010_X86_SP2 = "tr.136.word.x86.2010.sp2";
        public const string TR_136_WORD_2010_X64 = "tr.136.word.x64.2010";
        public const string TR_136_WORD_2010_X64_SP1 = "tr.136.word.x64.2010.sp1";
        public const string TR_136_WORD_2010_X64_SP2 = "tr.136.word.x64.2010.sp2";
        public const string TR_136_WORD_2013_X86 = "tr.136.word.x86.2013";
        public const string TR_136_WORD_2013_X86_SP1 = "tr.136.word.x86.2013.sp1";
        public const string TR_136_WORD_2013_X64 = "tr.136.word.x64.2013";
        public const string TR_136_WORD_2013_X64_SP1 = "tr.136.word.x64.2013.sp1";
        public const string TR_136_WORD_2016_X86 = "tr.136.word.x86.2016";
        public const string TR_136_WORD_2016_X64 = "tr.136.word.x64.2016";
        public const string TR_136_WORD_2019_X86 = "tr.136.word.x86.2019";
        public const string TR_136_WORD_2019_X64 = "tr.136.word.x64.2019";
        public const string TR_136_WORD_2021_X86 = "tr.136.word.x86.2021";
        public const string TR_136_WORD_2021_X64 = "tr.136.word.x64.2021";
        public const string TR_136_WORD_VER_365_X86 = "tr.136.word.x86.2013.365";
        public const string TR_136_WORD_VER_365_X64 = "tr.136.word.x64.2013.365";
        public const string TR_136_WORD_MULTI_VERSION = "tr.136.word.multi";
        public const string TR_136_WORD_UNKNOWN = "tr.136.word.unknown";
        public const string TR_136_WORD_UNABLE_TO_RETRIEVE_DATA = "tr.136.word.unabletoretrievedata";
        public const string TR_ERROR_UNABLE_TO_RETRIEVE_DATA = "tr.error.unable_to_retrieve_data";
    }
}
