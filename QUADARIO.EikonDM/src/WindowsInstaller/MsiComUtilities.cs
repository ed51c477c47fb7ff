/*
 * Local COM definitions for the Windows Installer automation library: enums for UI level, database
 * open mode, install type and install state, plus dispatch-based Record and Database interfaces.
 * The TypeIdentifier attributes let these types be matched to the library's own types by identity.
 * ComImport with a GUID binds each interface to its COM counterpart. Database.OpenView returns a
 * View, and Record gives a field count and string field data by index.
 */
using System;

namespace WindowsInstaller
{
    /// <summary>
    /// Specifies the display of a dialog box during execution 
    /// </summary>
    [global::System.Runtime.InteropServices.TypeIdentifierAttribute("000c1092-0000-0000-c000-000000000046", "WindowsInstaller.MsiUILevel")]
    public enum MsiUILevel
    {
        /// <summary>
        /// Values 0 to 5 are base levels, and NoChange (0) keeps whatever UI level is already set.
        /// </summary>
        msiUILevelNoChange = 0,
        msiUILevelDefault = 1,
        msiUILevelNone = 2,
        msiUILevelBasic = 3,
        msiUILevelReduced = 4,
        msiUILevelFull = 5,
        /// <summary>
        /// From 32 upward each value is a single bit meant to be OR-ed onto a base level. For
        /// example, msiUILevelBasic | msiUILevelProgressOnly gives 3 + 64 = 67.
        /// </summary>
        msiUILevelHideCancel = 32,
        msiUILevelProgressOnly = 64,
        msiUILevelEndDialog = 128,
        msiUILevelSourceResOnly = 256
    }
    /// <summary>
    /// TypeIdentifier Guid("000c1092-0000-0000-c000-000000000046")
    /// </summary>
    [global::System.Runtime.InteropServices.TypeIdentifierAttribute("000c1092-0000-0000-c000-000000000046", "WindowsInstaller.MsiOpenDatabaseMode")]
    public enum MsiOpenDatabaseMode
    {
        /// <summary>
        /// Values 0 to 4 are the base modes for opening an installer database, with ReadOnly at 0.
        /// </summary>
        msiOpenDatabaseModeReadOnly = 0,
        msiOpenDatabaseModeTransact = 1,
        msiOpenDatabaseModeDirect = 2,
        msiOpenDatabaseModeCreate = 3,
        msiOpenDatabaseModeCreateDirect = 4,
        /// <summary>
        /// PatchFile is 32, a flag value that lies outside the 0 to 4 run of base modes.
        /// </summary>
        msiOpenDatabaseModePatchFile = 32
    }

    /// <summary>
    /// TypeIdentifier Guid("000c1092-0000-0000-c000-000000000046")
    /// </summary>
    [global::System.Runtime.InteropServices.TypeIdentifierAttribute("000c1092-0000-0000-c000-000000000046", "WindowsInstaller.MsiInstallType")]
    public enum MsiInstallType
    {
        /// <summary>
        /// Selects how a package is installed, with Default (0) as the plain case.
        /// </summary>
        msiInstallTypeDefault = 0,
        msiInstallTypeNetworkImage = 1,
        msiInstallTypeSingleInstance = 2
    }

    /// <summary>
    /// Record Interface
    ///  Default Interface Guid("000C1093-0000-0000-C000-000000000046")
    /// </summary>
    [global::System.Runtime.InteropServices.GuidAttribute("000C1093-0000-0000-C000-000000000046")]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [global::System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [global::System.Runtime.InteropServices.ComImport()]
    public interface Record
    {
        /// <summary>
        /// DispId 0 binds FieldCount to dispatch member 0 of the COM record.
        /// </summary>
        int FieldCount {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            [global::System.Runtime.InteropServices.DispIdAttribute(0)]
            get;
        }
        /// <summary>
        /// IndexerName exposes the indexer as StringData, so record[2] reads or writes field 2 as a
        /// BStr string through dispatch member 1.
        /// </summary>
        [global::System.Runtime.CompilerServices.IndexerNameAttribute("StringData")]
        string this[[global::System.Runtime.InteropServices.InAttribute()] int Field] {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            [global::System.Runtime.InteropServices.DispIdAttribute(1)]
            [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            // The setter shares DispId 1 with the getter, so reading and writing a field use the
            // same dispatch member.
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            [global::System.Runtime.InteropServices.DispIdAttribute(1)]
            [param: global::System.Runtime.InteropServices.InAttribute()]
            [param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;

        }
    }
    /// <summary>
    /// Database Interface
    /// Default Interface GUID("000C109D-0000-0000-C000-000000000046")
    /// </summary>
    [global::System.Runtime.InteropServices.GuidAttribute("000C109D-0000-0000-C000-000000000046")]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [global::System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [global::System.Runtime.InteropServices.ComImport()]
    public interface Database
    {
        /// <summary>
        /// OpenView is dispatch member 3. Sql is marshaled as a BStr and the View comes back as a
        /// COM interface.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        WindowsInstaller.View OpenView([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Sql)
;
    }

    /// <summary>
    /// TypeIdentifier Guid("000c1092-0000-0000-c000-000000000046")
    /// </summary>
    [global::System.Runtime.InteropServices.TypeIdentifierAttribute("000c1092-0000-0000-c000-000000000046", "WindowsInstaller.MsiInstallState")]
    public enum MsiInstallState
    {
        /// <summary>
        /// IMSIUtilities.ReadExistingFeatureState returns this enum. Negative values report states
        /// with no usable install, for example msiInstallStateUnknown (-1).
        /// </summary>
        msiInstallStateNotUsed = -7,
        msiInstallStateBadConfig = -6,
        msiInstallStateIncomplete = -5,
        msiInstallStateSourceAbsent = -4,
        msiInstallStateInvalidArg = -2,
        msiInstallStateUnknown = -1,
        msiInstallStateBroken = 0,
        msiInstallStateAdvertised = 1,
        msiInstallStateRemoved = 1,
        msiInstallStateAbsent = 2,
        /// <summary>
        /// Local (3) and Source (4) tell whether the item runs from the local disk or from its
        /// source.
        /// </summary>
        msiInstallStateLocal = 3,
        msiInstallStateSource = 4,
        msiInstallStateDefault = 5
    }
}
