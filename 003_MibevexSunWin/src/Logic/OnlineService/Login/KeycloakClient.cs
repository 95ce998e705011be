/*
 * Holds constant client id and client secret values for the login namespace.
 */
namespace Mibevex.SunWin.Logic.OnlineService.Login;

internal static class KeycloakClient
{
  internal const string ClientId = "<client-id>";
  internal const string ClientSecret = "<client-secret>";
}
