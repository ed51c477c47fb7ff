using System;

namespace QUADARIO.SystemTest.Core
{
    /// <summary>
    /// This attribute indicate the required platform explicitly for the System Test.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Class)]
    public class Eikon4RequiredAttribute : Attribute
    {
        /// <summary>
        /// Marker attribute with no data; only its presence on a class counts.
        /// </summary>
        public Eikon4RequiredAttribute()
        {
        }
    }
}
