/*
 * Maps a bound test status to its icon; anything that is not a test status, including null, gets
 * the default icon, and converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows;
using Microsoft.Win32;

namespace QUADARIO.SystemTest
{
    public class StatusIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The nullable as-cast yields null both for null and for a boxed value of another
            // type.
            var status = value as TestStatus?;
            
            if (status != null)
            {
                return StatusIcon.ForTest(status.Value);
            }
            else
            {
                return StatusIcon.DefaultIcon;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
