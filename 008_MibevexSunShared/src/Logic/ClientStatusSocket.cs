/*
 * Keeps a websocket to the server's status endpoint and exposes each received Status as
 * LatestStatus and through OnNewStatus. ConnectAsync creates the handler from the factory,
 * subscribes to it and opens it. RunAsync then runs the handler's receive loop until it ends. The
 * handler's close, error and property-change events are forwarded, and the handler is released on
 * close or on a failed connect.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Mibevex.Sun.Shared.Interface;
using Mibevex.Sun.Shared.Model;
using Newtonsoft.Json;

namespace Mibevex.Sun.Shared.Logic
{
    public class ClientStatusSocket : BaseNotifyPropertyChanged, IClientStatusSocket
    {
        private readonly UrlFactory urlFactory;
        private readonly IClientWebSocketFactory clientWebSocketFactory;
        private readonly ILogger<ClientStatusSocket> logger;
        /// <summary>
        /// Backing field for LatestStatus. It is written only from Socket_OnTextMessage, through
        /// SetField.
        /// </summary>
        private Status _LatestStatus;
        
        public event EventHandler OnOpen;
        public event EventHandler<Exception> OnError;
        public event EventHandler<Status> OnNewStatus;
        public event EventHandler<string> OnClose;

        private IClientWebSocketHandler socket;

        public WebSocketState State => socket?.State ?? WebSocketState.None;
        /// <summary>
        /// Holds the most recent message as deserialized, which may be null when the server sends
        /// the JSON literal null.
        /// </summary>
        public Status LatestStatus { get => _LatestStatus; private set => this.SetField(ref _LatestStatus, value); }
        public IEnumerable<Cookie> Cookies { get; set; }
        public SunAuthenticationToken AuthenticationToken { get; set; }

        public ClientStatusSocket(UrlFactory urlFactory, IClientWebSocketFactory clientWebSocketFactory, ILogger<ClientStatusSocket> logger)
        {
            this.urlFactory = urlFactory;
            this.clientWebSocketFactory = clientWebSocketFactory;
            this.logger = logger;
        }
        
        public async Task ConnectAsync(CancellationToken cancellationToken)
        {
            var statusUrl = urlFactory.GetWebsocketStatusUrl();
            logger.LogDebug("Connecting to status websocket {statusUrl} ...", statusUrl);

            socket = clientWebSocketFactory.Create(statusUrl, AuthenticationToken, Cookies, "Status Socket - ");
            socket.OnClose += Socket_OnClose;
            socket.OnTextMessage += Socket_OnTextMessage;
            socket.OnError += Socket_OnError;
            socket.PropertyChanged += Socket_PropertyChanged;
            
            try
            {
                await socket.ConnectAsync(cancellationToken);
                logger.LogInformation("Connected successfully to status websocket");
                OnOpen?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception err)
            {
                // Subscribers see OnError and a State change before the handler is disposed. After
                // disposal, State drops to None, and the exception is rethrown.
                OnError?.Invoke(this, err);
                OnPropertyChanged(nameof(State));

                DisposeSocket();

                OnPropertyChanged(nameof(State));

                throw;
            }
        }

        public async Task RunAsync(CancellationToken cancellationToken)
        {
            await socket.RunAsync(cancellationToken);
        }

        private void Socket_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        private void Socket_OnError(object sender, Exception e)
        {
            OnError?.Invoke(sender, e);
        }

        public async Task CloseAsync(CancellationToken cancellationToken)
        {
            // Works only while a handler exists, meaning after ConnectAsync and before the
            // handler's close event has run.
            await socket.CloseAsync(cancellationToken);
        }
        
        private void Socket_OnTextMessage(object sender, string message)
        {
            // Every text message is taken as a Status. LatestStatus is updated before OnNewStatus
            // fires, so a subscriber can read either one and get the same object.
            var status = JsonConvert.DeserializeObject<Status>(message);
            LatestStatus = status;

            OnNewStatus?.Invoke(sender, status);
        }
        
        private void Socket_OnClose(object sender, string e)
        {
            logger.LogDebug("StatusSocket_OnClose: {e}", e);

            logger.LogInformation("Disconnected from Sun websockets");

            // Releasing before raising OnClose means State already reads None inside OnClose
            // subscribers.
            DisposeSocket();

            OnClose?.Invoke(sender, e);
        }

        private void DisposeSocket()
        {
            // The four unsubscriptions mirror the subscriptions made in ConnectAsync. They stop a
            // disposed handler from raising events on this object.
            socket.OnClose -= Socket_OnClose;
            socket.OnTextMessage -= Socket_OnTextMessage;
            socket.OnError -= Socket_OnError;
            socket.PropertyChanged -= Socket_PropertyChanged;
            socket.Dispose();
            socket = null;
        }

        public void Dispose()
        {
            if (socket != null)
            {
                try {DisposeSocket();}
                catch {}
            }
        }
    }
}
