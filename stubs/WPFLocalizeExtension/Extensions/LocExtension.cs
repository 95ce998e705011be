// Stand-in for WPFLocalizeExtension.Extensions.LocExtension (WPFLocalizeExtension package): only
// its static lookup of a value by key in the current culture.
using System.Globalization;
using System.Windows.Data;
using WPFLocalizeExtension.Engine;

namespace WPFLocalizeExtension.Extensions;

public class LocExtension
{
	/// <summary>
	/// The value of key ("Assembly:Dictionary:Key") in <see cref="LocalizeDictionary.Culture"/>,
	/// passed through converter when one is given; default when there is none.
	/// </summary>
	public static T GetLocalizedValue<T>(string key, IValueConverter? converter = null, object? converterParameter = null)
	{
		CultureInfo culture = LocalizeDictionary.Instance.Culture;
		object? value = LocalizeDictionary.Instance.GetLocalizedObject(key, null, culture);
		if (converter != null)
			value = converter.Convert(value, typeof(T), converterParameter, culture);

		if (value is T typed)
			return typed;
		if (value != null && typeof(T) == typeof(string))
			return (T)(object)value.ToString()!;
		return default!;
	}
}
