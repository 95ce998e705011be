/*
 * Holds option names plus a model path hint for starting a worker, and derives sorted option-name
 * lists by reflection over a class's public string constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mibevex.SunWin.Logic.LocalInference;

public sealed record LocalWorkerStartFields(
    string ModelPathOption,
    string ModelPathHint,
    string LogLevelOption,
    string HardwareAccelerationOption,
    IReadOnlyList<string> SuggestedOptions
)
{
    /// <summary>
    /// Reads each public static string constant declared on optionsClass, drops values found in
    /// hidden (ignoring case), and sorts the rest ordinally; e.g. constants "b", "A" and "x" with
    /// hidden ["X"] give ["A", "b"], because 'A' (65) sorts before 'b' (98).
    /// </summary>
    public static IReadOnlyList<string> OptionNamesOf(Type optionsClass, IEnumerable<string> hidden)
    {
        var hiddenSet = new HashSet<string>(hidden, StringComparer.OrdinalIgnoreCase);
        return optionsClass
            .GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
            .Where(f => f.IsLiteral && f.FieldType == typeof(string))
            .Select(f => (string)f.GetRawConstantValue())
            .Where(name => !hiddenSet.Contains(name))
            .Order(StringComparer.Ordinal)
            .ToList();
    }

    /// <summary>
    /// OfType&lt;string&gt; drops null options, so this yields zero to three names in model path,
    /// log level, hardware acceleration order; ModelPathHint is never included.
    /// </summary>
    public IEnumerable<string> FieldOptions => new[] { ModelPathOption, LogLevelOption, HardwareAccelerationOption }.OfType<string>();
}
