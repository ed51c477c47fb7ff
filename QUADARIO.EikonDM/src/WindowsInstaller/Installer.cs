namespace WindowsInstaller
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Windows Installer automation object (ProgID WindowsInstaller.Installer), with the
    /// members the program calls. It is a dispatch interface: the DispIds select the members.
    /// Parameterised properties are declared as get_ methods.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("000C1090-0000-0000-C000-000000000046")]
    public interface Installer
    {
        [DispId(1)]
        Record CreateRecord(int Count);

        [DispId(4)]
        Database OpenDatabase([MarshalAs(UnmanagedType.BStr)] string DatabasePath, [MarshalAs(UnmanagedType.Struct)] object OpenMode);

        [DispId(6)]
        MsiUILevel UILevel { get; set; }

        [DispId(7)]
        void EnableLog([MarshalAs(UnmanagedType.BStr)] string LogMode, [MarshalAs(UnmanagedType.BStr)] string LogFile);

        [DispId(8)]
        void InstallProduct([MarshalAs(UnmanagedType.BStr)] string PackagePath, [MarshalAs(UnmanagedType.BStr)] string PropertyValues);

        [DispId(17)]
        MsiInstallState get_ProductState([MarshalAs(UnmanagedType.BStr)] string Product);

        [DispId(18)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_ProductInfo([MarshalAs(UnmanagedType.BStr)] string Product, [MarshalAs(UnmanagedType.BStr)] string Attribute);

        [DispId(22)]
        void ApplyPatch([MarshalAs(UnmanagedType.BStr)] string PatchPackage, [MarshalAs(UnmanagedType.BStr)] string InstallPackage, MsiInstallType InstallType, [MarshalAs(UnmanagedType.BStr)] string CommandLine);

        [DispId(24)]
        MsiInstallState get_FeatureState([MarshalAs(UnmanagedType.BStr)] string Product, [MarshalAs(UnmanagedType.BStr)] string Feature);

        [DispId(40)]
        StringList get_RelatedProducts([MarshalAs(UnmanagedType.BStr)] string UpgradeCode);
    }
}
