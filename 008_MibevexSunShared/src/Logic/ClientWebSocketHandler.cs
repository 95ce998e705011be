/*
 * Coordinates one client websocket made of a shared ClientWebSocket, a receiver loop, a send queue
 * and an application heartbeat. ConnectAsync adds the cookie and authorization headers, starts a
 * 50 ms state poller and opens the socket. RunAsync starts sending and the heartbeat, then awaits
 * the receive loop. When that loop returns, RunAsync stops both, releases the socket and raises
 * OnClose. A server close message, a heartbeat timeout or Dispose each start CloseAsync on the
 * thread pool; a semaphore keeps these closes from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Mibevex.Sun.Shared.Interface;
using Microsoft.Extensions.Logging;
using Mibevex.Sun.Shared.Model;
using Newtonsoft.Json;

namespace Mibevex.Sun.Shared.Logic
{
    public class ClientWebSocketHandler : BaseNotifyPropertyChanged, IClientWebSocketHandler
    {
        private readonly string logPrefix;
        /// <summary>
        /// This is the runtime's protocol-level keep-alive interval. It is separate from the
        /// "__beat__" text heartbeat handled by DefaultHeartBeatSetup.
        /// </summary>
        private const int KeepAliveIntervalSeconds = 5;
        private readonly ILogger<ClientWebSocketHandler> logger;
        private readonly IEnumerable<Cookie> cookies;
        private readonly SunAuthenticationToken authenticationToken;
        private ClientWebSocket socket;
        private readonly IWebSocketReceiver webSocketReceiver;
        private readonly IWebSocketSender webSocketSender;
        /// <summary>
        /// Last state seen by PullSocketState. The poller raises a State change only when the
        /// current state differs from it.
        /// </summary>
        private WebSocketState previousState;
        private readonly WebSocketHeartBeat heartBeat;
        private readonly DefaultHeartBeatSetup heartBeatSetup;

        public Uri Uri { get; }
        public WebSocketState State => socket?.State ?? WebSocketState.None;
        public event EventHandler<string> OnClose;
        public event EventHandler<Exception> OnError;
        public event EventHandler<string> OnTextMessage;
        public event EventHandler<byte[]> OnBinaryMessage;
        /// <summary>
        /// Lets only one close sequence at a time stop the heartbeat and sender.
        /// </summary>
        private readonly SemaphoreSlim closeConnectionSemaphore = new SemaphoreSlim(1, 1);

        public ClientWebSocketHandler(
            Uri uri,
            IWebSocketReceiver webSocketReceiver,
            IWebSocketSender webSocketSender,
            ClientWebSocket socket,
            IEnumerable<Cookie> cookies,
            SunAuthenticationToken authenticationToken,
            string logPrefix,
            ILogger<ClientWebSocketHandler> logger)
        {
            this.Uri = uri;
            this.webSocketReceiver = webSocketReceiver;
            this.webSocketSender = webSocketSender;
            this.socket = socket;
            this.cookies = cookies;
            this.authenticationToken = authenticationToken;
            this.logPrefix = logPrefix;
            this.logger = logger;

            heartBeat = new WebSocketHeartBeat();
            heartBeat.Timeout += HeartBeat_Timeout;
            heartBeatSetup = new DefaultHeartBeatSetup(heartBeat, webSocketReceiver, webSocketSender);

            // Socket options must be set before ConnectAsync, so they are configured here and in
            // ConnectAsync ahead of the connect call.
            socket.Options.KeepAliveInterval = TimeSpan.FromSeconds(KeepAliveIntervalSeconds);

            webSocketReceiver.OnBinaryMessage += delegate (object s, byte[] e)
            {
                this.OnBinaryMessage?.Invoke(s, e);
            };
            webSocketReceiver.OnTextMessage += delegate (object s, string e)
            {
                this.OnTextMessage?.Invoke(s, e);
            };

            // A close message from the server starts a close in the background. This event handler
            // therefore never waits on the sender or the heartbeat.
            webSocketReceiver.OnCloseMessage += delegate(object s, string e)
            {
                _ = Task.Run(async () => await CloseAsync(CancellationToken.None));
            };

            previousState = socket.State;
        }

        public async Task ConnectAsync(CancellationToken cancellationToken)
        {
            if (cookies != null && cookies.Any())
            {
                // Example: cookies a=1 and b=2 produce the header "a=1; b=2".
                socket.Options.SetRequestHeader("Cookie", string.Join("; ", cookies.Select(cookie => $"{cookie.Name}={cookie.Value}")));
            }
            if (authenticationToken != null)
            {
                // Example: TokenType "Bearer" with AccessToken "xyz" produces "Bearer xyz".
                socket.Options.SetRequestHeader("Authorization", $"{authenticationToken.TokenType} {authenticationToken.AccessToken}");
            }

            // The poller starts before the connect so that the Connecting to Open transition is
            // reported. It stops once RunAsync or Dispose sets the socket to null.
            RunAsTask(async () => await PullSocketState());

            await socket.ConnectAsync(Uri, cancellationToken);
        }

        public async Task RunAsync(CancellationToken cancellationToken)
        {
            webSocketSender.Start();
            RunAsTask(async () => await heartBeatSetup.RunAsync());
            // Awaiting the receiver blocks until its loop ends. The cleanup steps after it then
            // run once per connection, ending with State None and an OnClose carrying an empty
            // string.
            await webSocketReceiver.RunAsync(cancellationToken);
            await webSocketSender.Stop(cancellationToken);
            await heartBeatSetup.Stop(cancellationToken);
            socket?.Dispose();
            socket = null;
            OnPropertyChanged(nameof(State));
            OnClose?.Invoke(this, string.Empty);
        }

        /// <summary>
        /// Called when the heartbeat reports that neither heartbeats nor messages arrived in time.
        /// The close runs in the background with no cancellation.
        /// </summary>
        private void HeartBeat_Timeout(object sender, EventArgs e)
        {
            logger.LogInformation("{logPrefix}Timeout: No heartbeats or messages received from the remote party, will close the connection.", logPrefix);
            
            _ = Task.Run(async () => await CloseAsync(CancellationToken.None));
        }

        public async Task CloseAsync(CancellationToken cancellationToken)
        {
            // Closing has no effect unless the socket is Open or Connecting, so a repeated or late
            // close returns immediately.
            if (State != WebSocketState.Open && State != WebSocketState.Connecting) return;
            
            await closeConnectionSemaphore.WaitAsync();
            
            try
            {
                // The heartbeat stops first so it cannot send a beat or time out during the close
                // handshake. The sender then closes the connection and stops.
                await heartBeatSetup.Stop(cancellationToken);
                await webSocketSender.CloseConnection(cancellationToken);
                await webSocketSender.Stop(cancellationToken);
            }
            finally
            {
                closeConnectionSemaphore.Release();
            }
        }

        public void Send(byte[] bytes)
        {
            webSocketSender.Send(bytes);
        }

        public void Send(string message)
        {
            webSocketSender.Send(message);
        }

        /// <summary>
        /// Polls every 50 ms because the socket's State changes without raising any event. A final
        /// notification after the loop reports the change to None.
        /// </summary>
        private async Task PullSocketState()
        {
            while (socket != null)
            {
                if (socket?.State != previousState)
                {
                    previousState = socket?.State ?? WebSocketState.None;
                    OnPropertyChanged(nameof(State));
                }

                await Task.Delay(50);
            }

            OnPropertyChanged(nameof(State));
        }

        private void RunAsTask(Func<Task> action)
        {
            // Exceptions from background tasks are logged only when the task faults; nothing is
            // rethrown to the caller.
            _ = Task.Run(action).ContinueWith(
                t => logger.LogError(t.Exception, "{logPrefix}Background task failed.", logPrefix),
                TaskContinuationOptions.OnlyOnFaulted);
        }
        
        /// <summary>
        /// Starts the close without waiting for it. An open socket is released by RunAsync; one
        /// that is not open is released here.
        /// </summary>
        public void Dispose()
        {
            if (State != WebSocketState.Open && State != WebSocketState.Connecting)
            {
                socket?.Dispose();
                socket = null;
                return;
            }
            _ = Task.Run(async () => await CloseAsync(CancellationToken.None));
        }
    }
}
