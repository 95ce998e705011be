/*
 * Looks up localized strings from this assembly's "Strings" resource through WPFLocalizeExtension.
 */
using System.Reflection;
using System.Windows;
using WPFLocalizeExtension.Extensions;

namespace Mibevex.Sun.CrashReport.Logic;

public static class CrashReportLocalize
{
    /// <summary>
    /// Gives a prefix of the form "AssemblyName:Strings:", and the lookup key is appended to it.
    /// </summary>
    private static readonly string ResourceName = Assembly.GetExecutingAssembly().GetName().Name + ":Strings:";

    public static T? Value<T>(string key)
    {
        return LocExtension.GetLocalizedValue<T>(ResourceName + key);
    }
}
