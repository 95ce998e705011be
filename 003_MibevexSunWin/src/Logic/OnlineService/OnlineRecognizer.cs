/*
 * Runs one streaming speech recognition session against the server. RunAsync checks login and
 * connection, opens a speech socket carrying the user's token, and waits for it to connect. It
 * then feeds microphone audio into the socket and raises OnRecognition for each result read back.
 * Stop ends the audio stream gracefully, while ForceStopAsync, Dispose and a lost login or server
 * connection close the socket early. The socket reference and the stop and run flags are shared
 * between the caller, microphone callbacks and client property events, and are guarded by
 * sessionLock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Mibevex.AudioIn;
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.Model;
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.OnlineService
{
    public class OnlineRecognizer : BaseNotifyPropertyChanged, IRecognizer
    {
        private RecognizerState _State;
        /// <summary>
        /// Moves to Connecting and then Dictating during a run, to Eos after Stop, and to Offline
        /// on ForceStopAsync or when the client loses login or connection. It returns to Ready when
        /// the client reconnects from Offline, or when a run ends unless it is Offline.
        /// </summary>
        public RecognizerState State
        {
            get { return _State; }
            private set { SetField(ref _State, value); }
        }

        private readonly RecognizerModel onlineRecognizer;
        private readonly IReadOnlyCollection<SpeechCommandsCollection> speechCommandCollections;
        private readonly ISpeechRecognizerSocketFactory speechSocketFactory;
        private readonly UrlFactory urlFactory;
        private readonly OnlineClient onlineClient;
        private readonly ILogger<OnlineRecognizer> logger;
        private readonly Guid? sessionId;
        private readonly string applicationName;
        private readonly bool isWordReport;
        /// <summary>
        /// Guards speechSocket and the flags below, so a stop request and the publishing of a new
        /// socket cannot miss each other.
        /// </summary>
        private readonly object sessionLock = new();
        private IMicrophone? microphone;
        private ISpeechRecognizerSocket? speechSocket;
        /// <summary>
        /// Set on the first RunAsync call that passes the server and login checks, so a second
        /// session on this instance throws.
        /// </summary>
        private bool hasRun;
        /// <summary>
        /// Graceful stop: end-of-stream is sent and no further audio is forwarded, but the results
        /// are still drained.
        /// </summary>
        private bool stopRequested;
        /// <summary>
        /// Hard stop, also set by Dispose: a connect failure or socket error is then logged as
        /// expected rather than as an error.
        /// </summary>
        private bool forceStopRequested;
        private bool disposed;

        public AvailableRecognizerModel RecognizerModel { get; }

        public event EventHandler<RecognitionResult>? OnRecognition;
        public event EventHandler? OnAudioInputStopped;

        public OnlineRecognizer(
            AvailableRecognizerModel recognizerModel,
            ApplicationInformation applicationInformation,
            ISpeechRecognizerSocketFactory speechSocketFactory,
            UrlFactory urlFactory,
            OnlineClient onlineClient,
            ILogger<OnlineRecognizer> logger,
            IReadOnlyCollection<SpeechCommandsCollection> speechCommandCollections,
            Guid? sessionId = null,
            bool isWordReport = false)
        {
            // Throws before any field is set or any event is subscribed, so a model without online
            // settings leaves nothing to dispose.
            ArgumentNullException.ThrowIfNull(recognizerModel.OnlineRecognizer);
            applicationName = $"SunWin version {applicationInformation.Version}";
            RecognizerModel = recognizerModel;
            this.speechCommandCollections = speechCommandCollections;
            this.onlineRecognizer = recognizerModel.OnlineRecognizer;
            this.speechSocketFactory = speechSocketFactory;
            this.urlFactory = urlFactory;
            this.onlineClient = onlineClient;
            this.logger = logger;
            this.sessionId = sessionId;
            this.isWordReport = isWordReport;
            // The client holds this handler until Dispose removes it.
            this.onlineClient.PropertyChanged += UserInformation_PropertyChanged;
        }

        private void UserInformation_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(OnlineClient.IsLoggedIn) ||
                e.PropertyName == nameof(OnlineClient.IsConnectedToServer))
            {
                if (!onlineClient.IsLoggedIn || !onlineClient.IsConnectedToServer)
                {
                    // A live session is force-stopped on a background task because this handler is
                    // synchronous. State is set to Offline right away either way.
                    if (State is RecognizerState.Eos or RecognizerState.Dictating or RecognizerState.Connecting)
                    {
                        _ = Task.Run(async () => await ForceStopAsync(CancellationToken.None));
                    }
                    State = RecognizerState.Offline;
                }
                else if (onlineClient.IsLoggedIn && onlineClient.IsConnectedToServer && State == RecognizerState.Offline)
                {
                    State = RecognizerState.Ready;
                }
            }
        }

        /// <summary>
        /// Returns normally when the token has expired, the connection fails, or a stop arrives
        /// before connecting. Any other exception is rethrown only after the microphone and socket
        /// have been cleaned up.
        /// </summary>
        public async Task RunAsync(IMicrophone microphone, string microphoneName, CancellationToken cancellationToken)
        {
            if (!onlineClient.IsConnectedToServer)
            {
                throw new Exception("Cannot start an online recognizer, is not connected to the server");
            }

            if (!onlineClient.IsLoggedIn)
            {
                throw new Exception("Cannot start an online recognizer, the user is not logged in");
            }

            // Checking disposed and hasRun under the lock keeps two concurrent calls from both
            // starting a session.
            lock (sessionLock)
            {
                ObjectDisposedException.ThrowIf(disposed, this);
                if (hasRun)
                {
                    throw new InvalidOperationException("An online recognizer can only run once.");
                }

                hasRun = true;
            }

            this.microphone = microphone;
            State = RecognizerState.Connecting;

            ISpeechRecognizerSocket? sessionSocket = null;
            Task? resultsTask = null;
            var microphoneStarted = false;
            Exception? failure = null;
            // endedEarly marks a quiet end that skips the final status refresh, while failure
            // holds an unexpected exception to rethrow after cleanup.
            var endedEarly = false;

            try
            {
                // Refreshing the login can itself raise the client's property change, which makes
                // the handler set State to Offline.
                if (!await onlineClient.UpdateIsLoggedIn())
                {
                    logger.LogInformation("The authentication token is no longer valid, the user have to login again.");
                    endedEarly = true;
                }
                else
                {
                    sessionSocket = CreateSocket(microphone, microphoneName);
                    lock (sessionLock)
                    {
                        // The flag check and the publishing of the socket happen under one lock. A
                        // Stop or ForceStopAsync is therefore either seen here or finds the socket
                        // to act on.
                        if (stopRequested || forceStopRequested)
                        {
                            logger.LogInformation("The online recognizer was stopped before it connected.");
                            endedEarly = true;
                        }
                        else
                        {
                            resultsTask = sessionSocket.ConnectAsync(cancellationToken);
                            speechSocket = sessionSocket;
                        }
                    }

                    if (resultsTask is not null)
                    {
                        try
                        {
                            await resultsTask;
                        }
                        catch (Exception ex)
                        {
                            // A force stop closes the socket while it connects, so the exception
                            // that follows is expected and logged as information.
                            if (IsForceStopRequested())
                            {
                                logger.LogInformation("The online recognizer was stopped while connecting.");
                            }
                            else
                            {
                                logger.LogError(ex, "Connection to the server failed");
                            }

                            endedEarly = true;
                        }

                        if (!endedEarly)
                        {
                            // Results are read on their own task, so recognition events are raised
                            // while recording continues on this path.
                            resultsTask = ForwardResultsAsync(sessionSocket);

                            bool keepRecording;
                            lock (sessionLock)
                            {
                                // A stop may land between connecting and this point; then no audio
                                // is recorded, but the method still waits below for the results to
                                // end.
                                keepRecording = !stopRequested && !forceStopRequested;
                            }

                            if (keepRecording)
                            {
                                // Handlers are attached before recording starts so the first
                                // buffers reach the socket, and microphoneStarted makes sure they
                                // are detached later.
                                microphone.OnRawAudioAvailable += Microphone_OnRawAudioAvailable;
                                microphone.OnAudioInputStopped += Microphone_OnAudioInputStopped;
                                microphoneStarted = true;
                                State = RecognizerState.Dictating;

                                try
                                {
                                    microphone.StartRecording();
                                }
                                catch (Exception ex)
                                {
                                    logger.LogError(ex, "Failed to start recording, is the microphone disconnected?");
                                    OnAudioInputStopped?.Invoke(this, EventArgs.Empty);
                                    // Closing the socket ends its result stream, so the await on
                                    // resultsTask below still returns.
                                    await CloseSocketAsync(sessionSocket);
                                }
                            }

                            // ForwardResultsAsync catches its own exceptions, so this only waits
                            // until the socket stops producing results.
                            await resultsTask;
                            resultsTask = null;

                            try
                            {
                                // Completion carries the close status, or throws if the socket
                                // ended abnormally.
                                var info = await sessionSocket.Completion;
                                logger.LogInformation("Speech socket closed: {status} {description}", info.Status, info.Description);
                            }
                            catch (OperationCanceledException)
                            {
                                logger.LogInformation("Speech socket was cancelled");
                            }
                            catch (Exception ex)
                            {
                                if (IsForceStopRequested())
                                {
                                    logger.LogInformation(ex, "Speech socket ended after it was force stopped");
                                }
                                else
                                {
                                    logger.LogError(ex, "Connection to the server failed");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                failure = ex;
            }

            // Handlers are detached before the microphone stops, so no buffer is sent to a socket
            // about to be disposed.
            if (microphoneStarted && microphone is not null)
            {
                microphone.OnRawAudioAvailable -= Microphone_OnRawAudioAvailable;
                microphone.OnAudioInputStopped -= Microphone_OnAudioInputStopped;
                try
                {
                    microphone.StopRecording();
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Failed to stop the microphone");
                }
            }

            lock (sessionLock)
            {
                // Clearing the shared reference first means Stop, ForceStopAsync, Dispose and
                // audio callbacks no longer reach the socket being disposed.
                speechSocket = null;
            }

            if (sessionSocket is not null)
            {
                try
                {
                    await sessionSocket.DisposeAsync();
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Failed to dispose the speech socket");
                }
            }

            // Offline, set by ForceStopAsync or the login handler during the run, is kept so it is
            // not masked by Ready.
            if (State != RecognizerState.Offline)
            {
                State = RecognizerState.Ready;
            }

            if (failure is not null)
            {
                // Rethrowing through ExceptionDispatchInfo keeps the original stack trace.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
            }

            if (endedEarly)
            {
                return;
            }

            try
            {
                // After a normal end the client status is refreshed; failures are only logged so a
                // finished session does not throw.
                if (await onlineClient.UpdateIsConnectedToServer())
                {
                    await onlineClient.UpdateIsLoggedIn();
                }
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to update the server connection status after recognition");
            }
        }

        /// <summary>
        /// Sets Offline even when no session is running. The token only bounds the wait for the
        /// close: on cancellation the method returns while the close keeps going.
        /// </summary>
        public async Task ForceStopAsync(CancellationToken cancellationToken)
        {
            State = RecognizerState.Offline;
            ISpeechRecognizerSocket? socket;
            lock (sessionLock)
            {
                forceStopRequested = true;
                socket = speechSocket;
            }

            if (socket is null)
            {
                return;
            }

            try
            {
                await CloseSocketAsync(socket).WaitAsync(cancellationToken);
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
            }
        }

        /// <summary>
        /// Before RunAsync publishes a socket this only sets the flag, which RunAsync checks before
        /// connecting and before recording. Afterwards end-of-stream is sent under the lock so it
        /// cannot interleave with an audio send.
        /// </summary>
        public void Stop()
        {
            microphone?.StopRecording();
            State = RecognizerState.Eos;

            lock (sessionLock)
            {
                stopRequested = true;
                speechSocket?.SendEndOfStream();
            }
        }

        /// <summary>
        /// For example, a token with an empty type and access token abc gives the header Bearer
        /// abc; a null access token sends no Authorization header.
        /// </summary>
        private ISpeechRecognizerSocket CreateSocket(IMicrophone microphone, string microphoneName)
        {
            var speechUrl = urlFactory.GetWebsocketSpeechUrl(
                microphone.GetSampleRate(),
                microphone.GetChannels(),
                onlineRecognizer.Id.ToString(),
                microphoneName,
                sessionId,
                applicationName,
                isWordReport);

            logger.LogInformation("Connecting to speech websocket {speechUrl} ...", speechUrl);

            var token = onlineClient.AuthenticationToken;
            var options = new SpeechRecognizerSocketOptions
            {
                Authorization = token?.AccessToken is null
                    ? null
                    : new AuthenticationHeaderValue(string.IsNullOrEmpty(token.TokenType) ? "Bearer" : token.TokenType, token.AccessToken)
            };

            return speechSocketFactory.Create(new Uri(speechUrl), options, RecognizerModel.Name);
        }

        /// <summary>
        /// A throwing subscriber is logged per result so it does not end the stream. An error from
        /// the results channel ends the loop and is logged at debug level.
        /// </summary>
        private async Task ForwardResultsAsync(ISpeechRecognizerSocket socket)
        {
            try
            {
                await foreach (var result in socket.Results.ReadAllAsync(CancellationToken.None))
                {
                    try
                    {
                        OnRecognition?.Invoke(this, result);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to handle a recognition result");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogDebug(ex, "Speech socket results ended with an error");
            }
        }

        /// <summary>
        /// Close failures are only logged, so callers on the stop and error paths keep going.
        /// </summary>
        private async Task CloseSocketAsync(ISpeechRecognizerSocket socket)
        {
            try
            {
                await socket.CloseAsync();
            }
            catch (Exception ex)
            {
                logger.LogDebug(ex, "Speech socket close reported a failure");
            }
        }

        private bool IsForceStopRequested()
        {
            lock (sessionLock)
            {
                return forceStopRequested;
            }
        }

        /// <summary>
        /// Runs on the microphone's callback thread. The lock keeps the socket from being cleared
        /// or ended mid-send, and audio is dropped unless the socket is still connecting or
        /// streaming.
        /// </summary>
        private void Microphone_OnRawAudioAvailable(object? sender, byte[] audio)
        {
            if (audio.Length == 0)
            {
                return;
            }

            lock (sessionLock)
            {
                var socket = speechSocket;
                if (socket is null || stopRequested || forceStopRequested)
                {
                    return;
                }

                if (socket.State is not (SpeechRecognizerSocketState.Connecting or SpeechRecognizerSocketState.Streaming))
                {
                    return;
                }

                try
                {
                    // An InvalidOperationException here drops this buffer.
                    socket.SendBytes(audio);
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        /// <summary>
        /// A device stop is handled like a user Stop, and the event is then passed on with the
        /// microphone as its sender.
        /// </summary>
        private void Microphone_OnAudioInputStopped(object? sender, EventArgs e)
        {
            logger.LogInformation("Microphone stopped recording, were the microphone disconnected?");
            Stop();
            OnAudioInputStopped?.Invoke(sender, e);
        }

        #region IDisposable Support
        /// <summary>
        /// The disposed flag makes repeated calls return early after unsubscribing.
        /// ForceStopRequested is set so a running RunAsync treats the shutdown as expected.
        /// </summary>
        public void Dispose()
        {
            onlineClient.PropertyChanged -= UserInformation_PropertyChanged;

            ISpeechRecognizerSocket? socket;
            lock (sessionLock)
            {
                if (disposed)
                {
                    return;
                }

                disposed = true;
                forceStopRequested = true;
                socket = speechSocket;
            }

            if (socket is not null)
            {
                // Socket disposal runs on a background task, so Dispose returns without waiting
                // for it.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await socket.DisposeAsync();
                    }
                    catch (Exception ex)
                    {
                        logger.LogDebug(ex, "Speech socket dispose reported a failure");
                    }
                });
            }
        }
        #endregion
    }
}
