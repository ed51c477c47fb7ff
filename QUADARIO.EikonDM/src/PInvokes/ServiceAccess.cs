/*
 * Access-right flags for the service control manager and for single services, as passed to
 * OpenSCManager and OpenService.
 */
using System;

namespace QUADARIO.EikonDM.PInvokes
{
    [Flags]
    public enum SCM_ACCESS : uint
    {
        SC_MANAGER_CONNECT = 0x00001,
        SC_MANAGER_CREATE_SERVICE = 0x00002,
        SC_MANAGER_ENUMERATE_SERVICE = 0x00004,
        SC_MANAGER_LOCK = 0x00008,
        SC_MANAGER_QUERY_LOCK_STATUS = 0x00010,
        SC_MANAGER_MODIFY_BOOT_CONFIG = 0x00020,
        /// <summary>
        /// 0xF003F is STANDARD_RIGHTS_REQUIRED, 0xF0000, plus all six SC_MANAGER bits, 0x3F.
        /// </summary>
        SC_MANAGER_ALL_ACCESS = 0xF003F,
        /// <summary>
        /// These are the manager's mappings of the generic rights, not the raw generic bits in
        /// ACCESS_MASK: GENERIC_READ here is READ_CONTROL 0x20000 plus ENUMERATE_SERVICE 0x4 and
        /// QUERY_LOCK_STATUS 0x10.
        /// </summary>
        GENERIC_READ = 0x20014,
        GENERIC_WRITE = 0x20022,
        GENERIC_EXECUTE = 0x20009,
        GENERIC_ALL = 0xF003F
    }

    [Flags]
    public enum SERVICE_ACCESS : uint
    {
        STANDARD_RIGHTS_REQUIRED = 0xF0000,
        SERVICE_QUERY_CONFIG = 0x00001,
        SERVICE_CHANGE_CONFIG = 0x00002,
        SERVICE_QUERY_STATUS = 0x00004,
        SERVICE_ENUMERATE_DEPENDENTS = 0x00008,
        SERVICE_START = 0x00010,
        SERVICE_STOP = 0x00020,
        SERVICE_PAUSE_CONTINUE = 0x00040,
        SERVICE_INTERROGATE = 0x00080,
        SERVICE_USER_DEFINED_CONTROL = 0x00100,
        SERVICE_ALL_ACCESS = 0xF01FF
    }
}
