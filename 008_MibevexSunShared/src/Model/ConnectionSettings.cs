/*
 * Holds a server address and a secure-connection flag, storing both through the base class's
 * SetField, and builds HTTP or WebSocket URLs from them; the flag picks https/wss over http/ws.
 */
using Mibevex.Sun.Shared.Logic;
using System;

namespace Mibevex.Sun.Shared.Model
{
    public class ConnectionSettings : BaseNotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for Server.
        /// </summary>
        private string _Server;
        /// <summary>
        /// Backing field for UseSecureConnection.
        /// </summary>
        private bool _UseSecureConnection;

        #region Properties

        /// <summary>
        /// Full host or host:port without scheme.
        /// </summary>
        public string Server
        {
            get
            {
                return _Server;
            }
            set
            {
                SetField(ref _Server, value, nameof(Server));
            }
        }

        public bool UseSecureConnection
        {
            get
            {
                return _UseSecureConnection;
            }
            set
            {
                SetField(ref _UseSecureConnection, value, nameof(UseSecureConnection));
            }
        }

        #endregion

        #region Methods

        public string GetHttpUrl(string path = "")
        {
            return BuildUrl(UseSecureConnection ? "https" : "http", path);
        }

        public string GetWebSocketUrl(string path = "")
        {
            return BuildUrl(UseSecureConnection ? "wss" : "ws", path);
        }

        private string BuildUrl(string scheme, string path = "")
        {
            if (string.IsNullOrWhiteSpace(Server))
            {
                throw new InvalidOperationException("Server is not configured.");
            }

            var normalizedServer = Server.Trim().TrimEnd('/');
            var url = scheme + "://" + normalizedServer;
            // A blank or whitespace-only path yields the bare scheme and host with no trailing
            // slash.
            if (string.IsNullOrWhiteSpace(path))
            {
                return url;
            }

            return url + "/" + path.TrimStart('/');
        }

        #endregion
    }
}
