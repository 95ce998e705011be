namespace Mibevex.SunWin.Logic.LocalInference;

/// <summary>
/// Settings of the local inference workers, bound from the optional "LocalInference" section;
/// the defaults apply when the section is absent.
/// </summary>
public sealed class LocalInferenceSettings
{
  /// <summary>First port of the range handed out to the workers, inclusive.</summary>
  public int FirstPort { get; set; } = 5100;
  /// <summary>Last port of the range handed out to the workers, inclusive.</summary>
  public int LastPort { get; set; } = 5199;
  /// <summary>Address the workers listen on.</summary>
  public string Host { get; set; } = "127.0.0.1";
  /// <summary>How long a started worker may take to become ready.</summary>
  public TimeSpan StartupTimeout { get; set; } = TimeSpan.FromMinutes(10);
  /// <summary>How long a worker asked to stop may take before it is terminated.</summary>
  public TimeSpan StopTimeout { get; set; } = TimeSpan.FromSeconds(20);
}
