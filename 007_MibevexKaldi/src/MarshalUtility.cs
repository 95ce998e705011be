/*
 * Static helpers for handing data to native code. One copies a string into unmanaged memory as
 * null-terminated UTF-8. The other flattens a nested settings dictionary into command-line style
 * option strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace Mibevex.Kaldi
{
    public static class MarshalUtility
    {
        public static IntPtr NativeUtf8FromString(string managedString)
        {
            // The extra byte stays zero from array initialisation and terminates the string. The
            // caller owns the buffer and must free it with Marshal.FreeHGlobal.
            var utf8 = new byte[Encoding.UTF8.GetByteCount(managedString) + 1];
            Encoding.UTF8.GetBytes(managedString, 0, managedString.Length, utf8, 0);
            var buffer = Marshal.AllocHGlobal(utf8.Length);
            Marshal.Copy(utf8, 0, buffer, utf8.Length);
            return buffer;
        }


        /// <summary>
        /// Nested dictionaries recurse with a dotted prefix, so {endpoint: {rule1: x}} yields
        /// --endpoint.rule1=x. Null keys and values are skipped, and doubles and floats always use
        /// '.' as the decimal separator.
        /// </summary>
        public static List<string> ConvertToCommandLineArgs(Dictionary<object, object> config, string prefix = null)
        {
            var nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";
            var prefixDot = prefix == null ? "" : prefix + ".";
            var settings = new List<string>();
            foreach (var keyValuePair in config)
            {
                if (keyValuePair.Key == null || keyValuePair.Value == null)
                {
                    continue;
                }
                if (keyValuePair.Value is Dictionary<object, object> dictionary)
                {
                    settings.AddRange(ConvertToCommandLineArgs(dictionary, prefixDot + keyValuePair.Key.ToString()));
                    continue;
                }
                if (keyValuePair.Value is double)
                {
                    var value = (double)keyValuePair.Value;
                    settings.Add($"--{prefixDot}{keyValuePair.Key}={value.ToString(nfi)}");
                    continue;
                }
                if (keyValuePair.Value is float)
                {
                    var value = (float)keyValuePair.Value;
                    settings.Add($"--{prefixDot}{keyValuePair.Key}={value.ToString(nfi)}");
                    continue;
                }
                settings.Add($"--{prefixDot}{keyValuePair.Key}={keyValuePair.Value}");
            }
            return settings;
        }

    }
}
