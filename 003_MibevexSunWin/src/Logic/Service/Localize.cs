/*
 * Looks up localized values in the executing assembly's Strings resource; key "A.B" becomes
 * assembly name plus ":Strings:A.B".
 */
using WPFLocalizeExtension.Extensions;

namespace Mibevex.SunWin.Logic.Service;

public static class Localize
{
	private static readonly string ResourceName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ":Strings:";

	public static T Value<T>(string key)
	{
		return LocExtension.GetLocalizedValue<T>(ResourceName + key, null, null);
	}
}
