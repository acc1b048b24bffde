using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace BraraFen.Standard.Convertors
{
    /// <summary>
    /// Turns the event args of a list selection or tap into the item itself, so a command bound
    /// through EventToCommandBehavior receives the row's item.
    /// </summary>
    public class SelectedItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case SelectedItemChangedEventArgs selected:
                    return selected.SelectedItem;
                case ItemTappedEventArgs tapped:
                    return tapped.Item;
                default:
                    return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Negates a bool binding.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }

    /// <summary>
    /// True only when every bound value is a true bool.
    /// </summary>
    public class BoolsLogicAndConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values != null && values.All(v => v is bool b && b);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
