using System;

namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// Local clock and time zone of this machine, as shown in the information tests.
    /// </summary>
    public static class DateTimeUtils
    {
        public static string GetLocalTime()
        {
            return DateTime.Now.ToString();
        }

        public static string GetTimeZone()
        {
            return TimeZoneInfo.Local.DisplayName;
        }
    }
}
