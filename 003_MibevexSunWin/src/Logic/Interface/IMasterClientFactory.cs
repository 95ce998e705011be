using Mibevex.Master.ApiClient;
using Mibevex.Sun.Shared.Model;

namespace Mibevex.SunWin.Logic.Interface;

public interface IMasterClientFactory
{
  /// <summary>
  /// Named HTTP client registrations; each Create method resolves its client by one of these names.
  /// </summary>
  public const string AuthenticatedClientName = "Master";
  public const string AnonymousClientName = "AnonymousMaster";
  public const string TokenValidationClientName = "TokenValidationMaster";

  IMasterClient CreateAuthenticated();
  IMasterClient CreateAnonymous();

  /// <summary>
  /// Creates a master client that sends the provided token explicitly instead of resolving the
  /// token from the shared user-token storage. Used after login, before the newly exchanged
  /// token is saved.
  /// </summary>
  IMasterClient CreateForToken(SunAuthenticationToken token);
}
