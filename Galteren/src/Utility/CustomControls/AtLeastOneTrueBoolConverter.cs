using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Galteren.Utility.CustomControls
{
    /// <summary>
    /// True when any of the values is true; values that are not bools count as false.
    /// </summary>
    public class AtLeastOneTrueBoolConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values != null && values.Any(value => value is bool b && b);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
