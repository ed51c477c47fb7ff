/*
 * Describes a product by name, type, version and Excel target, with an IsEmpty flag, and lists
 * product types.
 */
using System;

namespace QUADARIO.SystemTest.External
{
     public interface IProductInfo
    {
        bool IsEmpty { get; }
        string Name { get; }
        ProductType Type { get; }
        string Version { get; }
        ExcelTarget ExcelTarget { get; }
    }

    public enum ProductType
    {
        Unknown,
        Desktop,
        Excel,
        Noproduct,
        Eikon,
    }

}
