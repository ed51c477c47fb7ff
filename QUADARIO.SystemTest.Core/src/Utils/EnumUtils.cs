/*
 * Extension that reads the Display attribute name of an enum value by reflection, returning an
 * empty string for null, for a value with no matching member, or for a member without the
 * attribute.
 */
using System;

namespace QUADARIO.SystemTest.Utils
{
    using System.ComponentModel.DataAnnotations;
    using System.Reflection;

    public static class EnumUtils
    {
        public static string GetDisplayName(this Enum value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var type = value.GetType();
            if (!type.IsEnum)
            {
                return string.Empty;
            }
           
            // Looks the member up by its ToString name, so an undefined value such as
            // (IpAddressType)7 gives "7", finds no member and returns empty.
            var membersInfo = type.GetMember(value.ToString());
            if (membersInfo.Length == 0)
            {
                return string.Empty;
            }

            var displayNameStringAttribute = null as DisplayAttribute;
            var memberAttribute = membersInfo[0];
            var attributes = memberAttribute.GetCustomAttributes(typeof(DisplayAttribute), false);
            if (attributes.Length == 0)
            {
                return string.Empty;
            }

            displayNameStringAttribute = (DisplayAttribute)attributes[0];
            return displayNameStringAttribute.GetName();
        }
    }
}
