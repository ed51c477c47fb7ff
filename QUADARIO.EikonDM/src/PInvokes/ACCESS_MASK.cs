/*
 * Windows access-mask bits for native calls: standard rights, generic rights, and desktop and
 * window-station specific rights in one flags enum.
 */
using System;

namespace QUADARIO.EikonDM.PInvokes
{
    [Flags]
    internal enum ACCESS_MASK : uint
    {
        DELETE = 0x00010000,
        READ_CONTROL = 0x00020000,
        WRITE_DAC = 0x00040000,
        WRITE_OWNER = 0x00080000,
        SYNCHRONIZE = 0x00100000,

        /// <summary>
        /// 0x000F0000 is DELETE, READ_CONTROL, WRITE_DAC and WRITE_OWNER together, without
        /// SYNCHRONIZE; STANDARD_RIGHTS_ALL adds SYNCHRONIZE to reach 0x001F0000.
        /// </summary>
        STANDARD_RIGHTS_REQUIRED = 0x000F0000,
        /// <summary>
        /// The read, write and execute standard rights all equal READ_CONTROL, so the enum cannot
        /// tell them apart.
        /// </summary>
        STANDARD_RIGHTS_READ = 0x00020000,
        STANDARD_RIGHTS_WRITE = 0x00020000,
        STANDARD_RIGHTS_EXECUTE = 0x00020000,
        STANDARD_RIGHTS_ALL = 0x001F0000,
        SPECIFIC_RIGHTS_ALL = 0x0000FFFF,

        ACCESS_SYSTEM_SECURITY = 0x01000000,
        MAXIMUM_ALLOWED = 0x02000000,

        GENERIC_READ = 0x80000000,
        GENERIC_WRITE = 0x40000000,
        GENERIC_EXECUTE = 0x20000000,
        GENERIC_ALL = 0x10000000,

        /// <summary>
        /// Desktop and window-station rights reuse the same low bits, e.g. DESKTOP_READOBJECTS and
        /// WINSTA_ENUMDESKTOPS are both 1, so ToString may show either name; use each group only
        /// with its own object type.
        /// </summary>
        DESKTOP_READOBJECTS = 0x00000001,
        DESKTOP_CREATEWINDOW = 0x00000002,
        DESKTOP_CREATEMENU = 0x00000004,
        DESKTOP_HOOKCONTROL = 0x00000008,
        DESKTOP_JOURNALRECORD = 0x00000010,
        DESKTOP_JOURNALPLAYBACK = 0x00000020,
        DESKTOP_ENUMERATE = 0x00000040,
        DESKTOP_WRITEOBJECTS = 0x00000080,
        DESKTOP_SWITCHDESKTOP = 0x00000100,

        WINSTA_ENUMDESKTOPS = 0x00000001,
        WINSTA_READATTRIBUTES = 0x00000002,
        WINSTA_ACCESSCLIPBOARD = 0x00000004,
        WINSTA_CREATEDESKTOP = 0x00000008,
        WINSTA_WRITEATTRIBUTES = 0x00000010,
        WINSTA_ACCESSGLOBALATOMS = 0x00000020,
        WINSTA_EXITWINDOWS = 0x00000040,
        WINSTA_ENUMERATE = 0x00000100,
        WINSTA_READSCREEN = 0x00000200,
        /// <summary>
        /// The OR of every WINSTA_ bit above: 0x7F from the first seven plus 0x100 and 0x200.
        /// </summary>
        WINSTA_ALL_ACCESS = 0x0000037F
    }
}
