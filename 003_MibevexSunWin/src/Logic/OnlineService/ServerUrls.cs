using Mibevex.Sun.Shared.Model;

namespace Mibevex.SunWin.Logic.OnlineService
{
    /// <summary>
    /// Builds server addresses from the connection settings. The auth paths are the standard OpenID
    /// Connect endpoints under the MibevexSun realm.
    /// </summary>
    public static class ServerUrls
    {
        public static string GetAuthorizationUrl(ConnectionSettings connection) =>
            connection.GetHttpUrl("/auth/realms/MibevexSun/protocol/openid-connect/auth");

        public static string GetTokenUrl(ConnectionSettings connection) =>
            connection.GetHttpUrl("/auth/realms/MibevexSun/protocol/openid-connect/token");

        public static string GetKeycloakLogoutUrl(ConnectionSettings connection) =>
            connection.GetHttpUrl("/auth/realms/MibevexSun/protocol/openid-connect/logout");

        public static string GetHelpUrl(ConnectionSettings connection) =>
            connection.GetHttpUrl("/help");

        /// <summary>
        /// Account logout on the application server, separate from the identity provider logout
        /// above.
        /// </summary>
        public static string GetAccountLogoutUrl(ConnectionSettings connection) =>
            connection.GetHttpUrl("/api/Account/Logout");
    }
}
