/*
 * Connects this worker to the master's speech socket and translates its traffic. The connection is
 * carried by an IClientWebSocketHandler from the factory, whose events become OnOpen, OnError,
 * OnClose, OnEOS, OnAudio and OnNewDecodeRequest. ConnectAsync must run first, because RunAsync,
 * SendRecognition and CloseAsync act on the handler it creates. When the handler closes, or the
 * connect fails, the handler is unsubscribed, disposed and cleared. State then reports None, and a
 * new ConnectAsync is needed.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Mibevex.Sun.Shared.Interface;
using Mibevex.Sun.Shared.Model;
namespace Mibevex.Sun.Shared.Logic
{
    public class WorkerSpeechSocket : BaseNotifyPropertyChanged, IWorkerSpeechSocket, IDisposable
    {
        private readonly ILogger<WorkerSpeechSocket> logger;
        private readonly UrlFactory urlFactory;
        private readonly string logPrefix;
        private readonly IClientWebSocketFactory clientWebSocketFactory;
        private IClientWebSocketHandler socket;

        /// <summary>
        /// Read when ConnectAsync creates the handler, so it must be set before connecting.
        /// </summary>
        public IEnumerable<Cookie> Cookies { get; set; }

        /// <summary>
        /// PropertyChanged for State is forwarded from the handler's own PropertyChanged, and is
        /// also raised directly around disposal after a failed connect.
        /// </summary>
        public WebSocketState State => socket == null ? WebSocketState.None : socket.State;

        public event EventHandler OnOpen;
        public event EventHandler<Exception> OnError;
        public event EventHandler<string> OnClose;
        public event EventHandler OnEOS;

        public event EventHandler<byte[]> OnAudio;
        public event EventHandler<DecodeRequest> OnNewDecodeRequest;

        public WorkerSpeechSocket(
            UrlFactory urlFactory,
            string logPrefix,
            IClientWebSocketFactory clientWebSocketFactory,
            ILogger<WorkerSpeechSocket> logger)
        {
            this.urlFactory = urlFactory;
            this.logPrefix = logPrefix;
            this.clientWebSocketFactory = clientWebSocketFactory;
            this.logger = logger;
        }

        public async Task ConnectAsync(string id, string name, string description, DateTime date, string tag, CancellationToken cancellationToken)
        {
            var socketUrl = urlFactory.GetWebsocketWorkerSpeechUrl(id, name, description, date, tag);
            logger.LogDebug("{logPrefix} Connecting to master {workerSpeechUrl} ...", logPrefix, socketUrl);

            // Handlers are attached before connecting, so no event raised during the connection
            // attempt is missed.
            socket = clientWebSocketFactory.Create(socketUrl, null, Cookies, "Worker Socket - ");
            socket.OnClose += Socket_OnClose;
            socket.OnTextMessage += Socket_OnTextMessage;
            socket.OnBinaryMessage += Socket_OnBinaryMessage;
            socket.OnError += Socket_OnError;
            socket.PropertyChanged += Socket_PropertyChanged;
            try
            {
                await socket.ConnectAsync(cancellationToken);
                logger.LogInformation("{logPrefix} Connected successfully to speech socket", logPrefix);
                OnOpen?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                // On failure the error is reported and the handler is disposed. State change is
                // raised before and after disposal, so listeners see the failed state and then
                // None. The exception is then rethrown to the caller.
                OnError?.Invoke(this, e);
                OnPropertyChanged(nameof(State));
                DisposeSocket();
                OnPropertyChanged(nameof(State));
                throw;
            }
        }

        public async Task RunAsync(CancellationToken cancellationToken)
        {
            //This will not return unless cancelled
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

        public void SendRecognition(RecognitionResult recognition)
        {
            //Send segment one by one.
            var result = JsonConvert.SerializeObject(recognition);
            // Each RecognitionResult goes out as its own JSON text message. This requires a
            // connected handler; without one the field is null and the call throws.
            socket.Send(result);
        }

        public async Task CloseAsync(CancellationToken cancellationToken)
        {
            logger.LogDebug("{logPrefix} Closing socket...", logPrefix);

            // The handler is copied to a local because Socket_OnClose can set the field to null
            // while this method runs.
            var currentSocket = socket;
            if (currentSocket == null)
            {
                return;
            }
            await currentSocket.CloseAsync(cancellationToken);
        }

        private void Socket_OnTextMessage(object sender, string message)
        {
            // The literal text EOS marks the end of the stream and is not parsed as JSON.
            if (message == "EOS")
            {
                OnEOS?.Invoke(sender, EventArgs.Empty);
                return;
            }
            try
            {
                // Any other text must be a DecodeRequest in JSON; a JSON null yields a null
                // request passed to OnNewDecodeRequest.
                var decodeRequest = JsonConvert.DeserializeObject<DecodeRequest>(message);
                OnNewDecodeRequest?.Invoke(sender, decodeRequest);
            }
            catch (Exception e)
            {
                // A message that fails to parse ends the connection. Closing runs on a separate
                // task, so this event handler returns first.
                logger.LogError(e, "{logPrefix} Invalid message from Master received, will close the connection. Message: '{message}'", logPrefix, message);
                //invalid json blob;
                Task.Run(async () => await CloseAsync(CancellationToken.None));
            }
        }

        private void Socket_OnBinaryMessage(object sender, byte[] e)
        {
            OnAudio?.Invoke(sender, e);
        }

        private void Socket_OnClose(object sender, string message)
        {
            logger.LogDebug("{logPrefix} Worker socket OnClosed", logPrefix);
            // The handler is disposed before OnClose is raised, so listeners already see State as
            // None.
            DisposeSocket();
            OnClose?.Invoke(sender, message);
        }

        private void RunAsTask(Action action)
        {
            _ = Task.Run(action).ConfigureAwait(continueOnCapturedContext: false);
        }

        private void DisposeSocket()
        {
            // Requires a non-null handler. Dispose guards this with a null check, and the other
            // callers run only after ConnectAsync has created a handler.
            socket.OnClose -= Socket_OnClose;
            socket.OnTextMessage -= Socket_OnTextMessage;
            socket.OnError -= Socket_OnError;
            socket.PropertyChanged -= Socket_PropertyChanged;
            socket.Dispose();
            socket = null;
        }

        public void Dispose()
        {
            // Once the handler is cleared, further calls do nothing, and errors while disposing
            // are ignored.
            if (socket != null)
            {
                try
                {
                    DisposeSocket();
                }
                catch { }
            }
        }
    }
}
