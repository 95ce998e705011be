using System;
using System.Collections.Generic;
using System.Net;
using System.Net.WebSockets;
using Mibevex.Sun.Shared.Interface;
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.Model;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.NetCoreWebsocket
{
    /// <summary>
    /// The websocket handler used on Windows versions older than 8, where the client falls back
    /// to the managed .NET websocket. On current .NET, ClientWebSocket is that managed
    /// implementation on every Windows version, so this handler runs the shared handler's
    /// connection, heartbeat and close logic unchanged and logs under its own name.
    /// </summary>
    public class NetCoreClientWebSocketHandler : ClientWebSocketHandler
    {
        public NetCoreClientWebSocketHandler(
            Uri uri,
            IWebSocketReceiver webSocketReceiver,
            IWebSocketSender webSocketSender,
            ClientWebSocket socket,
            IEnumerable<Cookie> cookies,
            SunAuthenticationToken authenticationToken,
            string logPrefix,
            ILogger<NetCoreClientWebSocketHandler> logger)
            : base(uri, webSocketReceiver, webSocketSender, socket, cookies, authenticationToken, logPrefix, logger)
        {
        }
    }
}
