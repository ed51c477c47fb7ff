/*
 * Turns a bound test case state into the visibility of result content: only the Completed state
 * shows it, any other value hides it, and converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace QUADARIO.SystemTest.Presentation
{
    class TestCaseStateToContentVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            /* value - TestCaseModel.State value */
            try
            {
                TestCaseState testCaseState = (TestCaseState)value;
                return testCaseState == TestCaseState.Completed ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception)
            {
                // Unboxing null or a value of another type throws above, so a wrong binding
                // collapses the content instead of failing.
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }     
    }
}
