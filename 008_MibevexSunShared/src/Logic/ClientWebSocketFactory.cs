/*
 * Builds a connected set of websocket parts for a URL. One new ClientWebSocket is shared by a
 * WebSocketReceiver, a WebSocketSender and the ClientWebSocketHandler that coordinates them. The
 * log prefix labels the receiver's and the handler's log lines. A fresh socket per call matters
 * because a .NET ClientWebSocket can be connected only once, so callers reconnect by asking for a
 * new handler.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.WebSockets;
using Mibevex.Sun.Shared.Interface;
using Microsoft.Extensions.Logging;
using Mibevex.Sun.Shared.Model;
using Newtonsoft.Json;

namespace Mibevex.Sun.Shared.Logic
{
    public class ClientWebSocketFactory : IClientWebSocketFactory
    {
        private readonly ILogger<ClientWebSocketHandler> clientSocketLogger;
        private readonly ILogger<WebSocketReceiver> logger;

        public ClientWebSocketFactory(ILogger<ClientWebSocketHandler> clientSocketLogger, ILogger<WebSocketReceiver> logger)
        {
            this.clientSocketLogger = clientSocketLogger;
            this.logger = logger;
        }

        public IClientWebSocketHandler Create(string url, SunAuthenticationToken authenticationToken = null, IEnumerable<Cookie> cookies = null, string logPrefix = "")
        {
            var socket = new ClientWebSocket();

            // The receiver gets the injected receiver logger; the handler further down gets the
            // handler logger.
            var webSocketReceiver = new WebSocketReceiver(socket, logPrefix, this.logger);

            var webSocketSender = new WebSocketSender(socket);

            return new ClientWebSocketHandler(
                    new Uri(url),
                    webSocketReceiver,
                    webSocketSender,
                    socket,
                    cookies,
                    authenticationToken,
                    logPrefix,
                    clientSocketLogger);
        }
    }
}
