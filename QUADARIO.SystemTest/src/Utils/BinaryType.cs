namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// Values match the Win32 SCS_* binary type codes, so the numbers must not be renumbered.
    /// </summary>
    public enum BinaryType : uint
    {
        /// <summary>
        /// Unknown uses a value outside the Win32 code range so it cannot collide with a real
        /// result.
        /// </summary>
        Unknown = 99999,
        SCS_32BIT_BINARY=0, // A 32-bit Windows-based application
        SCS_64BIT_BINARY=6, // A 64-bit Windows-based application.
        SCS_DOS_BINARY=1, // An MS-DOS – based application
        SCS_OS216_BINARY=5, // A 16-bit OS/2-based application
        SCS_PIF_BINARY=3, // A PIF file that executes an MS-DOS – based application
        SCS_POSIX_BINARY=4,// A POSIX – based application
        SCS_WOW_BINARY=2,// A 16-bit Windows-based application
    }
}
