using System;
using System.Globalization;
using System.Windows.Data;
using xLocalization;

namespace synoVio.Converters
{
    /// <summary>
    /// Turns the uid in the first value into the current language's text; the further values
    /// (the language) only make the binding read again when they change.
    /// </summary>
    class eUidToTextConverter : IMultiValueConverter
    {
        public object Convert(object[] _values, Type _targetType, object _parameter, CultureInfo _culture)
        {
            return _values[0] is string uid ? eLocalizationService.GetInstance().GetValueById(uid) : string.Empty;
        }

        public object[] ConvertBack(object _value, Type[] _targetTypes, object _parameter, CultureInfo _culture)
        {
            throw new NotSupportedException();
        }
    }
}
