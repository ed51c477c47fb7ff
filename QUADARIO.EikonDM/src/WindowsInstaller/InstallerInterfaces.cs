/*
 * Declares COM dispatch interfaces, so calls go by dispatch ID rather than by vtable slot, and
 * TypeIdentifier lets them match other definitions with the same GUID. StringList can be walked
 * with foreach and counted. View exposes Execute, Fetch and Close, with results handed back as
 * Record objects.
 */
namespace WindowsInstaller
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("000C1095-0000-0000-C000-000000000046"), DefaultMember("Item"), TypeIdentifier]
    public interface StringList : IEnumerable
    {
        /// <summary>
        /// DispId -4 is DISPID_NEWENUM; the custom marshaler wraps the object's IEnumVARIANT as a
        /// .NET IEnumerator, which makes foreach work.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        int Count { [MethodImpl(MethodImplOptions.PreserveSig)][DispId(1)] get; }
    }
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("000C109C-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface View
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(1)]
        void Execute([In, MarshalAs(UnmanagedType.Interface)] Record Params = null);
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(2)]
        Record Fetch();
        [DispId(4), MethodImpl(MethodImplOptions.PreserveSig)]
        void Close();
    }
}
