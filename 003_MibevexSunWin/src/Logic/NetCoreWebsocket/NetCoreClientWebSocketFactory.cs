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
    /// Builds a fresh handler stack per connection, as ClientWebSocketFactory does, with a
    /// NetCoreClientWebSocketHandler on top.
    /// </summary>
    public class NetCoreClientWebSocketFactory : IClientWebSocketFactory
    {
        private readonly ILogger<NetCoreClientWebSocketHandler> webSocketHandlerLogger;
        private readonly ILogger<WebSocketReceiver> logger;

        public NetCoreClientWebSocketFactory(ILogger<NetCoreClientWebSocketHandler> webSocketHandlerLogger, ILogger<WebSocketReceiver> logger)
        {
            this.webSocketHandlerLogger = webSocketHandlerLogger;
            this.logger = logger;
        }

        public IClientWebSocketHandler Create(string url, SunAuthenticationToken authenticationToken = null, IEnumerable<Cookie> cookies = null, string logPrefix = "")
        {
            var socket = new ClientWebSocket();

            return new NetCoreClientWebSocketHandler(
                new Uri(url),
                new WebSocketReceiver(socket, logPrefix, logger),
                new WebSocketSender(socket),
                socket,
                cookies,
                authenticationToken,
                logPrefix,
                webSocketHandlerLogger);
        }
    }
}
