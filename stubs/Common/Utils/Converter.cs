// Stand-in for the host's shared library, Common.Utils.Converter: lenient value conversion.
using System;
using System.Globalization;

namespace Common.Utils
{
    public static class Converter
    {
        /// <summary>
        /// Null and DBNull give default(T), as does a value that can't be converted; Nullable targets
        /// convert to their underlying type.
        /// </summary>
        public static T Convert<T>(object value)
        {
            if (value == null || value is DBNull) return default(T);
            if (value is T same) return same;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                if (target == typeof(string)) return (T)(object)System.Convert.ToString(value, CultureInfo.InvariantCulture);
                return (T)System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
