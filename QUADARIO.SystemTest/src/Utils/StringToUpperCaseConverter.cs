/*
 * WPF binding converter that shows a bound string in upper case and writes lower case back to the
 * source, using the current culture rather than the culture argument. A non-string value fails the
 * cast, and a null value throws.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace QUADARIO.SystemTest.Utils
{
	public class StringToUpperCaseConverter : IValueConverter {
		#region IValueConverter Members

		public object Convert (object value, Type targetType,
						   object parameter, CultureInfo culture) {
			return ((string) value).ToUpper();
		}

		public object ConvertBack (object value, Type targetType,
							 object parameter, CultureInfo culture) {
			return ((string) value).ToLower();
		}

		#endregion
	}
}
