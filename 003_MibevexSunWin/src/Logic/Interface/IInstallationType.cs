namespace Mibevex.SunWin.Logic.Interface;
/// <summary>
/// Decides which install mode an update installer must use.
/// </summary>
public interface IInstallationType
{
  /// <summary> returns true, when mibevex is installed per user. Returns false then mibevex is installed for all users </summary>
  bool IsPerUserInstallation();
}
