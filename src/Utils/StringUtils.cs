using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace synoVio.Utils
{
    internal static class StringUtils
    {
        private static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>
        /// True when the text is there and holds at least _minLength characters.
        /// </summary>
        internal static bool IsStringAssertLength(this string _value, int _minLength)
        {
            return _value != null && _value.Length >= _minLength;
        }

        internal static bool IsEmailAdress(this string _value)
        {
            return _value != null && EmailRegex.IsMatch(_value);
        }

        /// <summary>
        /// A password holds at least 8 characters, a letter and a digit, and no white space.
        /// </summary>
        internal static bool IsPassword(string _value)
        {
            return _value.IsStringAssertLength(8)
                && _value.Any(char.IsLetter)
                && _value.Any(char.IsDigit)
                && !_value.Any(char.IsWhiteSpace);
        }

        /// <summary>
        /// The bytes that go to the native library, in the system's ANSI code page; their count is
        /// the size sent beside them.
        /// </summary>
        internal static byte[] ToAnsi(this string _value)
        {
            return Encoding.Default.GetBytes(_value);
        }
    }
}
