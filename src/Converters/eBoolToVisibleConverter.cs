/*
 * Maps a state value to WPF visibility for bindings: the ERROR state makes the element visible,
 * and every other state collapses it so that it takes no layout space.
 */
using System;
using System.Windows;
using System.Windows.Data;

using synoVio.Enums;

namespace synoVio.Converters
{
    class eBoolToVisibleConverter : IValueConverter
    {
        public object Convert(object _value, Type _targetType, object _parameter, System.Globalization.CultureInfo _culture)
        {
            if ((eStateSet)_value == eStateSet.ERROR)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object _value, Type _targetType, object _parameter, System.Globalization.CultureInfo _culture)
        {
            return new NotImplementedException();
        }
    }
}
