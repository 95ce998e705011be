/*
 * Drives one speech-recognition websocket session over a handler from IClientWebSocketFactory,
 * which turns server text messages into RecognitionResult events. Call ConnectAsync first; it
 * builds the speech URL, creates the handler, subscribes to its events and opens it. Then call
 * RunAsync, which runs the handler's receive loop. Audio, text and the end-of-stream marker go out
 * through the Send methods. When the handler closes, Socket_OnClose unsubscribes and disposes it
 * and sets the field to null. A new session needs another ConnectAsync.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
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
    public class ClientSpeechSocket : BaseNotifyPropertyChanged, IClientSpeechSocket
    {
        private readonly ILogger<ClientSpeechSocket> logger;
        public event EventHandler OnOpen;
        public event EventHandler<Exception> OnError;
        public event EventHandler<string> OnClose;
        public event EventHandler<RecognitionResult> OnRecognition;

        private readonly UrlFactory urlFactory;
        private readonly IClientWebSocketFactory clientWebSocketFactory;
        /// <summary>
        /// Holds the handler only between ConnectAsync and DisposeSocket. It is null at other
        /// times, so the Send methods, CloseAsync and Dispose do nothing then.
        /// </summary>
        private IClientWebSocketHandler socket;

        /// <summary>
        /// With no handler, State reports None instead of throwing, so bound views can read it at
        /// any time.
        /// </summary>
        public WebSocketState State => socket?.State ?? WebSocketState.None;
        public IEnumerable<Cookie> Cookies { get; set; }
        public SunAuthenticationToken AuthenticationToken { get; set; }

        public ClientSpeechSocket(UrlFactory urlFactory, IClientWebSocketFactory clientWebSocketFactory, ILogger<ClientSpeechSocket> logger)
        {
            this.urlFactory = urlFactory;
            this.clientWebSocketFactory = clientWebSocketFactory;
            this.logger = logger;
        }

        public async Task ConnectAsync(string recognizerModelId, int sampleRate, int channels, string microphoneName, string application, CancellationToken cancellationToken, Guid? sessionId = null, bool isWordReport = false)
        {
            var speechUrl = urlFactory.GetWebsocketSpeechUrl(sampleRate, channels, recognizerModelId, microphoneName, sessionId: sessionId, application: application, isWordReport: isWordReport);
            logger.LogInformation("Connecting to speech websocket {speechUrl} ...", speechUrl);
            
            // Each connect creates a new handler. The four subscriptions are made before
            // ConnectAsync so that state changes during the handshake already reach this object's
            // PropertyChanged.
            socket = clientWebSocketFactory.Create(speechUrl, AuthenticationToken, Cookies, "Speech Socket - ");
            socket.OnClose += Socket_OnClose;
            socket.OnTextMessage += Socket_OnTextMessage;
            socket.OnError += Socket_OnError;
            socket.PropertyChanged += Socket_PropertyChanged;

            try
            {
                await socket.ConnectAsync(cancellationToken);
                logger.LogInformation("Connected successfully to speech socket");
                OnOpen?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception err)
            {
                logger.LogError(err, "");

                // On a failed connect, subscribers get OnError and a State notification while the
                // failed handler still exists. The handler is then disposed, and a second
                // notification reports State as None. The exception is rethrown to the caller.
                OnError?.Invoke(this, err);
                OnPropertyChanged(nameof(State));

                DisposeSocket();

                OnPropertyChanged(nameof(State));

                throw;
            }
        }
        
        /// <summary>
        /// Completes when the handler's run ends. That end raises the handler's OnClose, which
        /// reaches Socket_OnClose below.
        /// </summary>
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
            // The handler is passed on as the sender, not this object. Subscribers that compare
            // senders should expect it.
            OnError?.Invoke(sender, e);
        }

        public void SendText(string text)
        {
            socket?.Send(text);
        }

        public void SendAudio(byte[] bytes)
        {
            socket?.Send(bytes);
        }

        public void SendEndOfStream()
        {
            // The text "EOS" is sent as an ordinary text frame to mark the end of the audio
            // stream.
            socket?.Send("EOS");
        }

        public async Task CloseAsync(CancellationToken cancellationToken)
        {
            logger.LogDebug("Speech socket - Closing socket...");

            if (socket != null)
            {
                await socket.CloseAsync(cancellationToken);
            }
        }

        private void Socket_OnTextMessage(object sender, string message)
        {
            // A text message raises OnRecognition only if it deserializes to a non-null result
            // whose Result has at least one hypothesis. A JSON literal null and empty hypothesis
            // lists are dropped silently.
            var recognitionResult = JsonConvert.DeserializeObject<RecognitionResult>(message);
            if (recognitionResult != null && recognitionResult.Result != null)
            {
                if (recognitionResult.Result.Hypotheses != null && recognitionResult.Result.Hypotheses.Count() > 0)
                {
                    OnRecognition?.Invoke(sender, recognitionResult);
                }
            }
        }
        
        private void Socket_OnClose(object sender, string message)
        {
            logger.LogDebug("SpeechSocket_OnClosed");

            // The handler is released before OnClose is raised. So while OnClose runs, State
            // already reads None and Send calls are ignored.
            DisposeSocket();

            OnClose?.Invoke(sender, message);
        }

        private void RunAsTask(Action action)
        {
            _ = Task.Run(action);
        }

        private void DisposeSocket()
        {
            if (socket != null)
            {
                socket.OnClose -= Socket_OnClose;
                socket.OnTextMessage -= Socket_OnTextMessage;
                socket.OnError -= Socket_OnError;
                socket.PropertyChanged -= Socket_PropertyChanged;
                socket.Dispose();
                socket = null;
            }
        }

        /// <summary>
        /// Exceptions from releasing the handler are swallowed, so Dispose never throws.
        /// </summary>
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
