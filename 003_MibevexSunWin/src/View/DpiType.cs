namespace Mibevex.SunWin.View;

/// <summary>
/// Defines the dimensions in which to return DPI.
/// </summary>
public enum DpiType
{
  /// <summary>
  /// Returns the current effective (real world) DPI settings
  /// </summary>
  Effective,

  /// <summary>
  /// Returns the current angular DPI settings
  /// </summary>
  Angular,

  /// <summary>
  /// Returns the current raw DPI settings
  /// </summary>
  Raw
}
