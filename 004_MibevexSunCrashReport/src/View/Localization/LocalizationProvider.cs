/*
 * Looks up localized resources through WPFLocalizeExtension by building keys of the form
 * assembly:Strings:key. Also reports the engine's current culture name, falling back to en-US.
 */
using System.Reflection;
using System.Windows;

using WPFLocalizeExtension.Extensions;

using LocEngine = WPFLocalizeExtension.Engine.LocalizeDictionary;

namespace Mibevex.Sun.CrashReport.View.Localization;

public static class LocalizationProvider
{
	private const string ResourceName = "Strings";

	public static string Get(string key)
	{
		// When the lookup yields null, the key itself is returned, so the caller gets readable
		// text instead of nothing.
		return GetLocalizedValue<string>(key) ?? key;
	}

	public static T GetLocalizedValue<T>(string key)
		=> LocExtension.GetLocalizedValue<T>(ConvertToResourceKey(key));

	private static string ConvertToResourceKey(string key)
	{
		string currentAssembly = Assembly.GetCallingAssembly().GetName().Name;
		// Example: key Title in an assembly named App becomes App:Strings:Title.
		return $"{currentAssembly}:{ResourceName}:{key}";
	}

	public static string GetCurrentLanguage()
	{
		string language = LocEngine.Instance.Culture.Name;

		// An empty culture name, such as the invariant culture's, falls back to en-US.
		if (string.IsNullOrWhiteSpace(language))
		{
			language = "en-US";
		}

		return language;
	}
}
