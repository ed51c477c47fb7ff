/*
 * Declares late-bound COM interfaces over the Windows Installer automation object, exposing only
 * the product-info lookup and the related-products list for an upgrade code.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WindowsInstaller
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("000C1090-0000-0000-C000-000000000046")]
    public interface Installer
    {
        [IndexerName("ProductInfo")]
        string this[[In, MarshalAs(UnmanagedType.BStr)] string Product, [In, MarshalAs(UnmanagedType.BStr)] string Attribute]
        {
            // DispId 18 binds this two-key indexer to the automation ProductInfo property.
            [DispId(18)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// SpecialName with the get_ prefix maps this method onto the parameterised RelatedProducts
        /// property getter.
        /// </summary>
        [SpecialName, DispId(40)]
        [return: MarshalAs(UnmanagedType.Interface)]
        StringList get_RelatedProducts([In, MarshalAs(UnmanagedType.BStr)] string UpgradeCode);
    }

    [ComImport, DefaultMember("Item"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("000C1095-0000-0000-C000-000000000046")]
    public interface StringList : IEnumerable
    {
        /// <summary>
        /// Count is the only member declared, so items are reached through IEnumerable.
        /// </summary>
        int Count
        {
            [DispId(1)]
            get;
        }
    }
}
