/*
 * Turns values into localized text for WPF bindings: the binding parameter and the value's text
 * form a Lang.Enum key. ConvertBack returns the value unchanged.
 */
using Client.Base.Data;
using System;
using System.Windows.Data;

namespace Client.Base.Converters
{
	public class EnumConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => Enum(parameter.ToString(), value);
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => value;

		public static string Enum(string type, object value) {
			if (value is not null and not DBNull) {
				// Text containing a comma is looked up in two parts, rejoined with a comma, and
				// only the first two parts are used.
				if ( value.ToString().Contains(",") )
					return Data.Language.Get("Lang.Enum." + type + "." + value.ToString().Split(',')[0]) + "," + Data.Language.Get("Lang.Enum." + type + "." + value.ToString().Split(',')[1]);

				return Data.Language.Get("Lang.Enum." + type + "." + value);
			}
			// Both null and DBNull produce null here.
			return value as string;
		}
	}
}
