// Stand-in for WPFLocalizeExtension.Extensions.LocExtension (WPFLocalizeExtension package): only
// its static lookup of a value by key in the current culture.
using System.Globalization;
using WPFLocalizeExtension.Engine;

namespace WPFLocalizeExtension.Extensions;

public class LocExtension
{
	/// <summary>
	/// The value of key ("Assembly:Dictionary:Key") in culture, or in
	/// <see cref="LocalizeDictionary.Culture"/> when none is given; default when there is none.
	/// No WPF type is named here, so code that only looks values up runs without WPF.
	/// </summary>
	public static T GetLocalizedValue<T>(string key, object? target = null, CultureInfo? culture = null)
	{
		object? value = LocalizeDictionary.Instance.GetLocalizedObject(key, target, culture ?? LocalizeDictionary.Instance.Culture);

		if (value is T typed)
			return typed;
		if (value != null && typeof(T) == typeof(string))
			return (T)(object)value.ToString()!;
		return default!;
	}
}
