using System.Text;

namespace Mibevex.SunWin.Logic.LocalInference;

/// <summary>
/// The command-line options of a worker, in the order they were first set: "--name value" pairs
/// and bare flags. Names compare ignoring case, so setting "--Port" replaces "--port".
/// </summary>
public sealed class WorkerArguments
{
  private readonly List<(string Name, string? Value)> options = new();

  public WorkerArguments()
  {
  }

  public WorkerArguments(WorkerArguments other)
  {
    options.AddRange(other.options);
  }

  /// <summary>The option names, in order.</summary>
  public IEnumerable<string> Names => options.Select(o => o.Name).ToList();

  /// <summary>Sets an option with a value, in place of an option of the same name.</summary>
  public void Set(string name, string value) => Put(name, value ?? "");

  /// <summary>Sets an option without a value.</summary>
  public void SetFlag(string name) => Put(name, null);

  /// <summary>The option's value; null for a bare flag or an option that is not set.</summary>
  public string? Get(string name)
  {
    var index = IndexOf(name);
    return index < 0 ? null : options[index].Value;
  }

  public bool Contains(string name) => IndexOf(name) >= 0;

  public void Remove(string name)
  {
    var index = IndexOf(name);
    if (index >= 0)
      options.RemoveAt(index);
  }

  /// <summary>The arguments as separate tokens, as a process receives them.</summary>
  public IReadOnlyList<string> ToArgumentList()
  {
    var list = new List<string>();
    foreach (var (name, value) in options)
    {
      list.Add(name);
      if (value is not null)
        list.Add(value);
    }
    return list;
  }

  /// <summary>A command line that can be copied: tokens with spaces or quotes are quoted.</summary>
  public override string ToString() => string.Join(" ", ToArgumentList().Select(Quote));

  private void Put(string name, string? value)
  {
    ArgumentException.ThrowIfNullOrWhiteSpace(name);
    var index = IndexOf(name);
    if (index < 0)
      options.Add((name, value));
    else
      options[index] = (name, value);
  }

  private int IndexOf(string name) =>
    options.FindIndex(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase));

  private static string Quote(string token)
  {
    if (token.Length > 0 && !token.Any(c => char.IsWhiteSpace(c) || c == '"'))
      return token;
    var quoted = new StringBuilder("\"");
    var backslashes = 0;
    foreach (var c in token)
    {
      if (c == '\\')
      {
        backslashes++;
        continue;
      }
      // Backslashes before a quote are doubled, and the quote escaped, as Windows parses them
      quoted.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
      backslashes = 0;
      quoted.Append(c);
    }
    quoted.Append('\\', backslashes * 2).Append('"');
    return quoted.ToString();
  }
}
