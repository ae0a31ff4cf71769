// Stand-in for the Welririx framework: value conversions and null defaults.
using System;
using System.Globalization;

namespace Welririx.Core
{
    public static class NullDefault
    {
        public static readonly DateTime DateTimeDefault = DateTime.MinValue;
        public static readonly string StringDefault = "";
    }

    public static class Converter
    {
        public static int CastToInt(object value)
        {
            int i;
            if (value is int) return (int)value;
            if (value == null || !int.TryParse(value.ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                return 0;
            return i;
        }

        public static string CastToString(object value)
        {
            return value == null ? NullDefault.StringDefault : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static double CastToDouble(object value)
        {
            double d;
            if (value == null || !double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return 0;
            return d;
        }

        public static decimal ConvertToDecimal(object value)
        {
            decimal d;
            if (value == null || !decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                return 0;
            return d;
        }

        /// <summary>
        /// Converts a typed text or value to the given type; false where it does not convert.
        /// Dates are read as yyyy-MM-dd, the empty text is the null date, 0 or "".
        /// </summary>
        public static bool TryChangeType(object value, Type type, out object result)
        {
            result = null;
            if (value != null && type.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            string text = value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            try
            {
                if (type == typeof(string) || type == typeof(object))
                    result = value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
                else if (type == typeof(DateTime))
                    result = text.Length == 0 ? NullDefault.DateTimeDefault : DateTime.Parse(text, CultureInfo.InvariantCulture);
                else if (type == typeof(bool))
                    result = text.Length == 0 ? false : (text == "1" || text.ToUpper() == "Y" || bool.Parse(text));
                else if (text.Length == 0)
                    result = Activator.CreateInstance(type);
                else
                    result = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (FormatException) { }
            catch (InvalidCastException) { }
            catch (OverflowException) { }
            return false;
        }

        public static string ToDisplay(object value)
        {
            if (value is DateTime)
                return ((DateTime)value) == NullDefault.DateTimeDefault ? "" : ((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            return CastToString(value);
        }
    }
}
