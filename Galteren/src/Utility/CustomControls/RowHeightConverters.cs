using System;
using System.Globalization;
using Xamarin.Forms;

namespace Galteren.Utility.CustomControls
{
    /// <summary>
    /// true: the row height named by the parameter ("auto" or "*"); false: 0, so the row collapses.
    /// </summary>
    public class RowHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool b && b))
                return new GridLength(0);
            return "auto".Equals(parameter as string, StringComparison.OrdinalIgnoreCase) ? GridLength.Auto : GridLength.Star;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// true: Auto; false: Star, so the row fills the page.
    /// </summary>
    public class RowHeightConverter2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? GridLength.Auto : GridLength.Star;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Empty text: 0, so the row collapses; otherwise Auto.
    /// </summary>
    public class RowHeightConverterTo0 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string) ? new GridLength(0) : GridLength.Auto;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
