/*
 * Streams audio and text to a speech recognizer over one WebSocket and turns its JSON replies into
 * recognition results. Callers queue commands into a single-reader channel. The background
 * RunAsync, started by the constructor, waits for the Connect command, opens the socket, then runs
 * send, receive and heartbeat loops until a stop is signalled. Session state is an int changed
 * only by compare-exchange. Every stop path (CloseAsync, a normal peer close after
 * SendEndOfStream, DisposeAsync, a failure, a timeout or a cancelled connect token) reaches
 * StopInput. RunAsync's cleanup then picks the final state from the first recorded error and
 * settles the channels and tasks.
 */
using System;
using System.Buffers;
using System.IO;
using System.Net.Http.Headers;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.Sun.Shared.Model;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.OnlineService{
    public sealed class SpeechRecognizerSocket : ISpeechRecognizerSocket, IAsyncDisposable
    {
        /// <summary>
        /// Reserved text payload, both sent as a keepalive and skipped when received; SendText
        /// refuses it so caller text is never taken for a heartbeat.
        /// </summary>
        private const string Heartbeat = "__beat__";
        /// <summary>
        /// Reserved text payload that marks the end of input; only SendEndOfStream queues it.
        /// </summary>
        private const string Eos = "EOS";
        /// <summary>
        /// No BOM, and invalid bytes throw instead of being replaced, so malformed UTF-8 from the
        /// peer surfaces as an exception rather than garbled text.
        /// </summary>
        private static readonly UTF8Encoding Utf8 = new(false, true);
        private readonly WebSocket socket;
        /// <summary>
        /// ClientWebSocket.ConnectAsync for the default transport, or the injected connector when a
        /// transport is supplied.
        /// </summary>
        private readonly Func<Uri, CancellationToken, Task> connect;
        private readonly TimeProvider clock;
        /// <summary>
        /// The first item is always Connect, then Audio, Text, Eos or Heartbeat commands. RunAsync
        /// reads only the first item and SendLoopAsync reads the rest, one reader at a time.
        /// Writers on several threads are serialized by inputWriterLock to keep SingleWriter true.
        /// </summary>
        private readonly Channel<SpeechSocketCommand> inputMessages = Channel.CreateUnbounded<SpeechSocketCommand>(new UnboundedChannelOptions
        {
            SingleReader = true,
            SingleWriter = true,
            AllowSynchronousContinuations = false
        });
        /// <summary>
        /// Unbounded, written only by the receive loop and completed in cleanup, with the session
        /// error if there is one.
        /// </summary>
        private readonly Channel<Mibevex.Sun.Shared.Model.RecognitionResult> results;
        private readonly Channel<SpeechRecognizerSocketLogEntry> logs;
        /// <summary>
        /// abort interrupts all I/O including receive and the close frame; stopSending ends connect
        /// and sending only; stopHeartbeat ends the heartbeat loop only.
        /// </summary>
        private readonly CancellationTokenSource abort = new();
        private readonly CancellationTokenSource stopSending = new();
        private readonly CancellationTokenSource stopHeartbeat = new();
        /// <summary>
        /// Returned by ConnectAsync; set once the loops run, otherwise faulted or cancelled in
        /// cleanup. Asynchronous continuations keep caller code off the internal loop threads.
        /// </summary>
        private readonly TaskCompletionSource connected = new(TaskCreationOptions.RunContinuationsAsynchronously);
        /// <summary>
        /// Set by StopInput; RunAsync waits on it before starting shutdown.
        /// </summary>
        private readonly TaskCompletionSource stopping = new(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly TaskCompletionSource<SpeechRecognizerSocketCloseInfo> completion = new(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly Task run;
        private readonly SpeechRecognizerSocketCounters statistics;
        /// <summary>
        /// Stored as an int so Interlocked and Volatile can update SpeechRecognizerSocketState
        /// atomically.
        /// </summary>
        private int currentSpeechRecognizerSocketState;
        private volatile bool disposed;
        private volatile bool inputCompleted;
        /// <summary>
        /// The first error recorded by RequestStop wins; once set, later loop exceptions count as
        /// side effects of the stop.
        /// </summary>
        private Exception? error;
        /// <summary>
        /// The first cancellation recorded; when error is this same object, the final state is
        /// Cancelled rather than Faulted.
        /// </summary>
        private OperationCanceledException? cancellationError;
        private long logSequence;
        /// <summary>
        /// Stays with a null status unless the peer closes normally after end of stream.
        /// </summary>
        private SpeechRecognizerSocketCloseInfo closeInfo = new((WebSocketCloseStatus?)null, null);
        private int minimumLogLevel;

        public Uri Url { get; }

        public SpeechRecognizerSocketOptions Options { get; }

        public SpeechRecognizerSocketState State => (SpeechRecognizerSocketState)Volatile.Read(in currentSpeechRecognizerSocketState);

        public ChannelReader<Mibevex.Sun.Shared.Model.RecognitionResult> Results => results.Reader;

        public ChannelReader<SpeechRecognizerSocketLogEntry> Logs => logs.Reader;

        /// <summary>
        /// Ends with the close info on a clean stop, cancelled on cancellation, or faulted with the
        /// first failure.
        /// </summary>
        public Task<SpeechRecognizerSocketCloseInfo> Completion => completion.Task;

        public SpeechRecognizerSocketStatistics Statistics => statistics.Snapshot(State, inputCompleted);

        public LogLevel MinimumLogLevel
        {
            get => (LogLevel)Volatile.Read(in minimumLogLevel);
            set
            {
                if (!Enum.IsDefined(value))
                    throw new ArgumentOutOfRangeException(nameof(value));
                // Exchange returns the old level atomically, so concurrent setters log the change
                // once per actual change.
                var previous = (LogLevel)Interlocked.Exchange(ref minimumLogLevel, (int)value);
                if (previous != value)
                    Log(LogLevel.Information, "LogLevelChanged", $"Minimum log level changed from {previous} to {value}.");
            }
        }

        private bool IsClosing => State >= SpeechRecognizerSocketState.Closing;

        public SpeechRecognizerSocket(Uri url, SpeechRecognizerSocketOptions? options = null)
            : this(url, options, null, null, TimeProvider.System)
        {
        }

        /// <summary>
        /// A supplied transport requires a connector. A null timeProvider throws, because the
        /// public constructor always passes the system clock.
        /// </summary>
        internal SpeechRecognizerSocket(
            Uri url,
            SpeechRecognizerSocketOptions? options,
            WebSocket? transport,
            Func<Uri, CancellationToken, Task>? connector = null,
            TimeProvider? timeProvider = null)
        {
            ArgumentNullException.ThrowIfNull(url);
            // Schemes other than ws and wss, such as http, are rejected before any resource is
            // created.
            if (!url.IsAbsoluteUri || url.Scheme is not ("ws" or "wss"))
                throw new ArgumentException("An absolute ws:// or wss:// URL is required.", nameof(url));

            Url = url;
            // The validated copy holds its own Authorization instance, so the socket uses the
            // values checked here.
            Options = ValidateAndCopy(options ?? new SpeechRecognizerSocketOptions());
            minimumLogLevel = (int)Options.MinimumLogLevel;
            clock = timeProvider ?? throw new ArgumentNullException(nameof(timeProvider));

            if (transport is null)
            {
                var client = new ClientWebSocket();
                // Zero disables the client's built-in keep-alive pings; liveness is handled by
                // HeartbeatLoopAsync instead.
                client.Options.KeepAliveInterval = TimeSpan.Zero;
                if (Options.Authorization is not null)
                    client.Options.SetRequestHeader("Authorization", Options.Authorization.ToString());
                socket = client;
                connect = client.ConnectAsync;
            }
            else
            {
                socket = transport;
                connect = connector ?? throw new ArgumentNullException(nameof(connector));
            }

            // Counters read the clock and HeartbeatTimeout to track inbound silence and send times
            // for the heartbeat loop.
            statistics = new SpeechRecognizerSocketCounters(clock, Options.HeartbeatTimeout);
            results = Channel.CreateUnbounded<Mibevex.Sun.Shared.Model.RecognitionResult>(new()
            {
                SingleWriter = true,
                SingleReader = true
            });
            // When full, the oldest entry is discarded and the drop callback counts it, so logging
            // never blocks the loops.
            logs = Channel.CreateBounded<SpeechRecognizerSocketLogEntry>(new BoundedChannelOptions(Options.LogCapacity)
            {
                FullMode = BoundedChannelFullMode.DropOldest,
                AllowSynchronousContinuations = false
            }, _ => statistics.LogDropped());
            // The copy with Authorization cleared keeps the credentials out of the record's
            // printed form in the log.
            Log(LogLevel.Information, "Created", $"Speech recognizer socket created with options: {Options with { Authorization = null }}");
            // Started last, after every field it reads is set. It stays parked waiting for the
            // Connect command.
            run = RunAsync();
        }

        public Task ConnectAsync(CancellationToken cancellationToken = default)
        {
            ObjectDisposedException.ThrowIf(disposed, this);
            // Only a caller that moves the state from Created to Connecting may connect; a second
            // call throws.
            if (!TryTransition(SpeechRecognizerSocketState.Created, SpeechRecognizerSocketState.Connecting))
                throw new InvalidOperationException("A speech socket can only connect once.");

            Log(LogLevel.Information, "Connecting", "Connecting to the speech recognizer.");
            // An already-cancelled token stops the session as cancelled. RunAsync's wait on the
            // aborted token ends, and cleanup sets the final state to Cancelled and cancels the
            // returned task.
            if (cancellationToken.IsCancellationRequested)
            {
                RequestStop(new OperationCanceledException(cancellationToken), cancelled: true, onlyIfOpen: true);
                return connected.Task;
            }

            // Written under the same lock as every other write and as completion. The result is
            // ignored because a failed write only means a stop already completed the channel, and
            // cleanup then settles the task.
            lock (inputWriterLock)
            {
                inputMessages.Writer.TryWrite(new SpeechSocketCommand(
                    SpeechSocketMessageKind.Connect,
                    [],
                    cancellationToken));
            }

            return connected.Task;
        }

        public void SendBytes(ReadOnlyMemory<byte> audio)
        {
            // Length must lie in 1..MaxAudioMessageBytes. ToArray copies the data, so the caller
            // may reuse its buffer once this returns.
            if (audio.IsEmpty || audio.Length > Options.MaxAudioMessageBytes)
                throw new ArgumentOutOfRangeException(nameof(audio), "Audio must be nonempty and within the configured block size.");
            Enqueue(new SpeechSocketCommand(SpeechSocketMessageKind.Audio, audio.ToArray()));
        }

        public void SendText(string text)
        {
            ArgumentNullException.ThrowIfNull(text);
            if (text == Eos || text == Heartbeat)
                throw new ArgumentException("Use the dedicated operation for reserved protocol messages.", nameof(text));
            var bytes = Utf8.GetBytes(text);
            Enqueue(new SpeechSocketCommand(SpeechSocketMessageKind.Text, bytes));
        }

        /// <summary>
        /// Retries the compare-exchange when the state moves between read and swap, for example
        /// Connecting to Streaming. Created throws. Draining or any later state returns quietly, so
        /// repeated calls are harmless. After Draining, Enqueue refuses input, but heartbeats and
        /// this EOS still go through TryEnqueue.
        /// </summary>
        public void SendEndOfStream()
        {
            while (true)
            {
                var state = State;
                if (state == SpeechRecognizerSocketState.Created)
                    throw new InvalidOperationException("Connect the speech recognizer before completing input.");
                if (state is not SpeechRecognizerSocketState.Connecting and not SpeechRecognizerSocketState.Streaming)
                    return;
                if (TryTransition(state, SpeechRecognizerSocketState.Draining))
                    break;
            }

            inputCompleted = true;
            TryEnqueue(new SpeechSocketCommand(SpeechSocketMessageKind.Eos, Utf8.GetBytes(Eos)));
            Log(LogLevel.Information, "InputCompleted", "Input sealed; end of stream queued.");
        }

        /// <summary>
        /// Only the caller that begins closing acts; later callers get the same completion task.
        /// Cancelling sending drops queued messages and sends the close frame at once. StopInput
        /// then wakes RunAsync, which waits up to CloseTimeout for the peer. Called before
        /// ConnectAsync, the session ends Closed with an empty close info.
        /// </summary>
        public Task CloseAsync()
        {
            if (!TryBeginClosing())
                return completion.Task;
            Log(LogLevel.Information, "CloseRequested", "Closing immediately.");
            CancelSending();
            StopInput();
            return completion.Task;
        }

        /// <summary>
        /// Marks the instance disposed so later connects and sends throw. A close already under way
        /// with no error is cut short by aborting I/O and still ends Closed. In any other open
        /// state, a cancellation is recorded, so the session ends Cancelled unless an error came
        /// first. The returned task finishes when cleanup does.
        /// </summary>
        public ValueTask DisposeAsync()
        {
            disposed = true;
            var state = State;
            if (state < SpeechRecognizerSocketState.Closed)
            {
                if (state == SpeechRecognizerSocketState.Closing && Volatile.Read(in error) is null)
                    AbortIo();
                else
                    RequestStop(new OperationCanceledException(new CancellationToken(true)), cancelled: true);
            }
            return new(run);
        }

        private async Task RunAsync()
        {
            var sender = Task.CompletedTask;
            var receiver = Task.CompletedTask;
            var heartbeat = Task.CompletedTask;
            var lifetimeRegistration = new CancellationTokenRegistration();
            try
            {
                try
                {
                    SpeechSocketCommand? first = null;
                    // If CloseAsync ran before connecting, nothing is read and cleanup runs
                    // directly.
                    var canRead = !IsClosing;
                    if (canRead)
                    {
                        // Returns false once StopInput completes the channel; an abort instead
                        // throws, and the outer catch treats that as expected.
                        canRead = await inputMessages.Reader.WaitToReadAsync(abort.Token).ConfigureAwait(false);
                    }
                    if (canRead && !IsClosing)
                    {
                        inputMessages.Reader.TryRead(out first);
                    }
                    if (first is null)
                        return;
                    if (first.Kind != SpeechSocketMessageKind.Connect)
                        throw new InvalidOperationException($"Speech recognizer received {first.Kind} before connecting.");
                    var lifetime = first.Lifetime;
                    // The caller's connect token now covers the whole session. Cancelling it later
                    // stops the session as cancelled, but only if that moves the state to Closing.
                    // The registration is disposed in cleanup.
                    lifetimeRegistration = lifetime.UnsafeRegister(static (owner, token) =>
                        ((SpeechRecognizerSocket)owner!).RequestStop(new OperationCanceledException(token), cancelled: true, onlyIfOpen: true), this);
                    if (IsClosing)
                        return;
                    // The connect attempt ends on ConnectTimeout, measured by the injected clock,
                    // or on any stop that cancels sending.
                    using (var timeout = new CancellationTokenSource(Options.ConnectTimeout, clock))
                    using (var connecting = CancellationTokenSource.CreateLinkedTokenSource(stopSending.Token, timeout.Token))
                    {
                        try
                        {
                            await connect(Url, connecting.Token).ConfigureAwait(false);
                        }
                        catch (OperationCanceledException ex) when (timeout.IsCancellationRequested && !stopSending.IsCancellationRequested)
                        {
                            throw new TimeoutException("Timed out connecting to the speech recognizer.", ex);
                        }
                    }
                    if (abort.IsCancellationRequested)
                        return;
                    // A connector can return without opening the socket, so the state is checked
                    // before any loop starts.
                    if (socket.State is not (WebSocketState.Open or WebSocketState.CloseReceived))
                        throw new WebSocketException(WebSocketError.InvalidState, $"The speech recognizer connection is {socket.State} after connecting.");

                    // May fail when SendEndOfStream already moved the state to Draining or a close
                    // began, and both cases are fine to leave as they are.
                    TryTransition(SpeechRecognizerSocketState.Connecting, SpeechRecognizerSocketState.Streaming);
                    if (!IsClosing)
                    {
                        statistics.Connected();
                        Log(LogLevel.Information, "Connected", "Connected to the speech recognizer.");
                    }

                    // The receiver treats a cancelled stopSending as expected, and the heartbeat
                    // loop treats stopHeartbeat the same way. The sender handles its own
                    // cancellation.
                    sender = GuardAsync(SendLoopAsync);
                    receiver = GuardAsync(ReceiveLoopAsync, stopSending.Token);
                    heartbeat = GuardAsync(HeartbeatLoopAsync, stopHeartbeat.Token);

                    if (!IsClosing)
                        connected.TrySetResult();
                    // Waits for StopInput. After an abort, the graceful wait below is skipped
                    // because the loops are already being torn down.
                    await stopping.Task.ConfigureAwait(false);
                    if (abort.IsCancellationRequested)
                        return;

                    try
                    {
                        // Graceful shutdown: the sender sends its close frame and the receiver
                        // reads until the peer's close frame. If this takes longer than
                        // CloseTimeout, the session is recorded as failed.
                        await Task.WhenAll([sender, receiver]).WaitAsync(Options.CloseTimeout, clock).ConfigureAwait(false);
                    }
                    catch (TimeoutException ex)
                    {
                        RequestStop(new TimeoutException("Speech recognizer close handshake timed out.", ex));
                    }
                }
                catch (ChannelClosedException) when (IsClosing)
                {
                }
                catch (Exception ex)
                {
                    // A failure is recorded only when no stop caused it; exceptions that follow an
                    // abort or an earlier error are ignored.
                    if (!IsExpectedInterruption() && !stopSending.IsCancellationRequested)
                        RequestStop(ex);
                }
            }
            finally
            {
                // Even after a graceful end, I/O is aborted to release anything left. The loops
                // are awaited before the socket and token sources are disposed, so no loop touches
                // a disposed object. GuardAsync keeps that await from throwing.
                TryBeginClosing();
                StopInput();
                AbortIo();
                await Task.WhenAll([sender, receiver, heartbeat]).ConfigureAwait(false);
                await lifetimeRegistration.DisposeAsync().ConfigureAwait(false);
                socket.Dispose();
                abort.Dispose();
                stopSending.Dispose();
                stopHeartbeat.Dispose();

                // The final state comes from the first recorded error. No error gives Closed, the
                // recorded cancellation gives Cancelled, and anything else gives Faulted; a
                // heartbeat timeout, for example, ends Faulted.
                var failure = Volatile.Read(in error);
                var cancellation = failure is not null && ReferenceEquals(failure, Volatile.Read(in cancellationError));
                Volatile.Write(ref currentSpeechRecognizerSocketState, (int)(failure is null
                    ? SpeechRecognizerSocketState.Closed
                    : cancellation ? SpeechRecognizerSocketState.Cancelled : SpeechRecognizerSocketState.Faulted));
                statistics.Stopped(failure, cancellation);
                Log(LogLevel.Information, "Stopped", "Speech recognizer session stopped.");
                // The Stopped entry is logged before the log channel is completed.
                logs.Writer.TryComplete();
                // Readers of Results see the session error when the channel completes, or a normal
                // end when there is none.
                results.Writer.TryComplete(failure);
                // The Try calls do nothing if connected was already set after the loops started.
                // Otherwise a failure faults it, and a cancellation or a clean stop before
                // connecting cancels it.
                if (failure is not null && !cancellation)
                    connected.TrySetException(failure);
                else
                    connected.TrySetCanceled((failure as OperationCanceledException)?.CancellationToken ?? new CancellationToken(true));

                if (cancellation && failure is OperationCanceledException operationCanceled)
                    completion.TrySetCanceled(operationCanceled.CancellationToken);
                else if (failure is not null)
                    completion.TrySetException(failure);
                else
                    completion.TrySetResult(closeInfo);
            }
        }

        /// <summary>
        /// Turns any unexpected exception from a loop into a session stop, so one failing loop ends
        /// the whole session.
        /// </summary>
        private async Task GuardAsync(Func<Task> action, CancellationToken expectedCancellation = default)
        {
            try
            {
                await action().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // An expected cancellation, or a failure caused by a stop already under way, ends
                // the loop quietly; the loops are awaited together during cleanup, so none may
                // end faulted or cancelled.
                if (!(ex is OperationCanceledException && expectedCancellation.IsCancellationRequested) && !IsExpectedInterruption())
                    RequestStop(ex);
            }
        }

        /// <summary>
        /// Sends queued commands in order, each as one complete WebSocket message: audio as binary,
        /// everything else as text. The loop ends when closing begins, when sending is cancelled,
        /// or when the completed queue is empty. After that it half-closes the output with a normal
        /// close status.
        /// </summary>
        private async Task SendLoopAsync()
        {
            try
            {
                // The IsClosing checks mean that once Closing is reached, queued but unsent
                // commands are dropped.
                while (!IsClosing && await inputMessages.Reader.WaitToReadAsync(stopSending.Token).ConfigureAwait(false))
                {
                    while (!IsClosing && inputMessages.Reader.TryRead(out var message))
                    {
                        statistics.Dequeued(message.Bytes.Length, message.Kind);
                        await socket.SendAsync(
                            new ArraySegment<byte>(message.Bytes),
                            message.Kind == SpeechSocketMessageKind.Audio ? WebSocketMessageType.Binary : WebSocketMessageType.Text,
                            endOfMessage: true,
                            cancellationToken: stopSending.Token).ConfigureAwait(false);
                        statistics.SentMessage(message.Bytes.Length, message.Kind);
                        // The log text is built only when Trace is enabled, and text payloads are
                        // cut to their first 50 characters.
                        if (IsLogEnabled(LogLevel.Trace))
                        {
                            var text = message.Kind == SpeechSocketMessageKind.Audio ? string.Empty : Encoding.UTF8.GetString(message.Bytes);
                            Log(LogLevel.Trace, "MessageSent", message.Kind != SpeechSocketMessageKind.Audio ? $"Sent {message.Kind} text message ({message.Bytes.Length} bytes): {(text.Length > 50 ? text[..50] : text)}" : $"Sent audio message ({message.Bytes.Length} bytes).");
                        }
                        if (message.Kind == SpeechSocketMessageKind.Eos)
                        {
                            statistics.EndOfStreamSent();
                            Log(LogLevel.Information, "EndOfStreamSent", "End of stream sent; awaiting final results.");
                        }
                        if (message.Kind == SpeechSocketMessageKind.Heartbeat)
                        {
                            Log(LogLevel.Debug, "HeartbeatSent", "Heartbeat sent.");
                        }
                    }
                }
            }
            catch (OperationCanceledException) when (stopSending.IsCancellationRequested)
            {
            }
            catch (WebSocketException) when (stopSending.IsCancellationRequested && socket.State == WebSocketState.Aborted)
            {
            }
            // Only Open and CloseReceived still allow a close frame. The send uses abort, so only
            // a hard abort interrupts it.
            switch (socket.State)
            {
                case WebSocketState.Open:
                case WebSocketState.CloseReceived:
                    await socket.CloseOutputAsync(
                        WebSocketCloseStatus.NormalClosure,
                        string.Empty,
                        abort.Token).ConfigureAwait(false);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds each message from its fragments through a reused 8 KB buffer. A close frame
        /// hands off to HandlePeerClose. A binary frame fails the session. Heartbeats are counted
        /// and skipped. Other text is parsed as JSON, and a parse error or invalid result is logged
        /// and skipped, not fatal.
        /// </summary>
        private async Task ReceiveLoopAsync()
        {
            var buffer = new byte[8192];
            while (true)
            {
                using var message = new MemoryStream();
                WebSocketReceiveResult received;
                do
                {
                    try
                    {
                        // Only abort interrupts this read, so during a graceful close the loop
                        // keeps collecting final results until the peer's close frame arrives.
                        received = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), abort.Token).ConfigureAwait(false);
                    }
                    catch (WebSocketException) when (stopSending.IsCancellationRequested && socket.State == WebSocketState.Aborted)
                    {
                        return;
                    }
                    if (received.MessageType == WebSocketMessageType.Close)
                    {
                        HandlePeerClose(received);
                        return;
                    }
                    statistics.Received(received.Count);
                    if (received.MessageType != WebSocketMessageType.Text)
                    {
                        Log(LogLevel.Trace, "MessageReceived", $"Received binary message fragment ({received.Count} bytes).");
                        throw new InvalidDataException("Unexpected binary response from the speech recognizer.");
                    }
                    message.Write(buffer, 0, received.Count);
                } while (!received.EndOfMessage);

                // GetBuffer avoids a copy, and Length limits decoding to the bytes written.
                // Invalid UTF-8 throws here, outside the try below, and so fails the session.
                var text = Utf8.GetString(message.GetBuffer(), 0, (int)message.Length);
                if (text == Heartbeat)
                {
                    statistics.HeartbeatReceived();
                    Log(LogLevel.Debug, "HeartbeatReceived", "Heartbeat received.");
                    continue;
                }
                Log(LogLevel.Information, "MessageReceived", $"Received text message ({message.Length} bytes): {text}");
                try
                {
                    var result = JsonSerializer.Deserialize<Mibevex.Sun.Shared.Model.RecognitionResult>(text);
                    if (result is null)
                        throw new InvalidDataException("Speech recognizer returned an empty JSON result.");
                    // A result without hypotheses is ignored, for example one whose hypotheses
                    // list is empty.
                    if (result.Result?.Hypotheses is not { Count: > 0 })
                        continue;
                    if (IsClosing)
                        continue;
                    // This throw and the one above are caught by the catch below, so they are only
                    // logged and the loop continues.
                    if (!results.Writer.TryWrite(result))
                        throw new InvalidOperationException("Speech recognizer result buffer overflow: the consumer is not keeping up.");
                    statistics.ResultReceived(result.Result.Final);
                }
                catch (Exception ex)
                {
                    Log(LogLevel.Error, "InvalidMessageReceived", $"Failed to parse the received message: '{text}'. Error: {ex}");
                }
            }
        }

        /// <summary>
        /// A normal close is accepted only once end of stream was requested, meaning Draining or
        /// later. A normal close while still Streaming, or any abnormal status, throws and ends the
        /// session Faulted. On acceptance the close info is kept for Completion, and StopInput lets
        /// the sender answer with its own close frame.
        /// </summary>
        private void HandlePeerClose(WebSocketReceiveResult received)
        {
            if (received.CloseStatus != WebSocketCloseStatus.NormalClosure)
                throw new WebSocketException($"Speech recognizer closed abnormally ({received.CloseStatus}): {received.CloseStatusDescription}");
            if (State < SpeechRecognizerSocketState.Draining)
                throw new WebSocketException("Speech recognizer disconnected before end of stream.");
            closeInfo = new SpeechRecognizerSocketCloseInfo(received.CloseStatus, received.CloseStatusDescription);
            TryBeginClosing();
            StopInput();
        }

        private async Task HeartbeatLoopAsync()
        {
            // The tick is a quarter of HeartbeatInterval, capped at 100 ms, with a 1 ms floor. A 2
            // s interval gives 100 ms, 200 ms gives 50 ms, and 2 ms gives 1 ms.
            var interval = TimeSpan.FromTicks(Math.Max(TimeSpan.TicksPerMillisecond, Math.Min(Options.HeartbeatInterval.Ticks / 4, TimeSpan.FromMilliseconds(100).Ticks)));
            using var timer = new PeriodicTimer(interval, clock);
            while (await timer.WaitForNextTickAsync(stopHeartbeat.Token).ConfigureAwait(false))
            {
                if (IsClosing)
                    return;
                var now = clock.GetTimestamp();
                Exception? failure = null;
                // Checked in order: inbound silence past HeartbeatTimeout, then the
                // FinalResultsTimeout after EOS was sent, then an idle outbound side needing a
                // heartbeat. At most one heartbeat is pending at a time.
                if (statistics.InboundSilence >= Options.HeartbeatTimeout)
                {
                    failure = new SpeechRecognizerHeartbeatTimeoutException(Options.HeartbeatTimeout);
                }
                else if (statistics.IsEndOfStreamSent && clock.GetElapsedTime(statistics.EosSentAt, now) >= Options.FinalResultsTimeout)
                {
                    failure = new TimeoutException("Speech recognizer did not finish returning final results before the deadline.");
                }
                else if (clock.GetElapsedTime(statistics.LastOutbound, now) >= Options.HeartbeatInterval && !statistics.HasPendingHeartbeat)
                {
                    // A failed enqueue means input was completed by a stop, so the loop ends.
                    if (!TryEnqueue(new SpeechSocketCommand(SpeechSocketMessageKind.Heartbeat, Utf8.GetBytes(Heartbeat))))
                        return;
                }
                if (failure is not null)
                {
                    // onlyIfOpen records this failure only if it is the first to begin closing; a
                    // close already under way is not turned into a fault.
                    RequestStop(failure, onlyIfOpen: true);
                    return;
                }
            }
        }

        /// <summary>
        /// Serializes writes to inputMessages with its completion, so a write never races
        /// TryComplete and the counters match successful writes only.
        /// </summary>
        private readonly object inputWriterLock = new();

        /// <summary>
        /// Gate for caller input: disposed, not connected, and Draining or later each throw. A stop
        /// between the state check and the write makes the write fail, and that raises the third
        /// error.
        /// </summary>
        private void Enqueue(SpeechSocketCommand command)
        {
            ObjectDisposedException.ThrowIf(disposed, this);
            var state = State;
            if (state == SpeechRecognizerSocketState.Created)
                throw new InvalidOperationException("Connect the speech recognizer before sending input.");
            if (state is not SpeechRecognizerSocketState.Connecting and not SpeechRecognizerSocketState.Streaming)
                throw new InvalidOperationException($"Speech recognizer input channel has stopped, the current state is {state}, expected states are {SpeechRecognizerSocketState.Connecting} or {SpeechRecognizerSocketState.Streaming}.");
            if (!TryEnqueue(command))
            {
                throw new InvalidOperationException("Speech recognizer input channel has stopped. Failed to enqueue.");
            }
        }

        /// <summary>
        /// No state check, so EOS and heartbeats are accepted in Draining; only completion of the
        /// channel refuses them.
        /// </summary>
        private bool TryEnqueue(SpeechSocketCommand command)
        {
            lock (inputWriterLock)
            {
                if (!inputMessages.Writer.TryWrite(command))
                    return false;

                statistics.Enqueued(command.Bytes.Length, command.Kind);
                return true;
            }
        }

        /// <summary>
        /// Every step is idempotent, so competing stop paths may each call it.
        /// </summary>
        private void StopInput()
        {
            lock (inputWriterLock)
            {
                inputMessages.Writer.TryComplete();
            }
            CancelHeartbeat();
            stopping.TrySetResult();
        }

        /// <summary>
        /// Does nothing once a final state is set. The first cancellation object is reused, so
        /// error and cancellationError point to the same object when cancellation is recorded
        /// first; that is how cleanup picks Cancelled. A later failure cannot replace an earlier
        /// error. A failure after a plain close, such as a close-handshake timeout, is still
        /// recorded, and the session ends Faulted.
        /// </summary>
        private void RequestStop(Exception error, bool cancelled = false, bool onlyIfOpen = false)
        {
            if (Volatile.Read(ref currentSpeechRecognizerSocketState) >= (int)SpeechRecognizerSocketState.Closed)
                return;
            var transitioned = TryBeginClosing();
            if (!transitioned && onlyIfOpen)
                return;
            if (cancelled)
                error = Interlocked.CompareExchange(ref cancellationError, (OperationCanceledException)error, null) ?? error;
            if (Interlocked.CompareExchange(ref this.error, error, null) is not null)
                return;
            if (!cancelled)
                Log(LogLevel.Error, error is SpeechRecognizerHeartbeatTimeoutException ? "HeartbeatTimeout" : "SessionFailed", error is SpeechRecognizerHeartbeatTimeoutException ? "Heartbeat deadline expired." : $"Speech recognizer session failed. {error}");
            StopInput();
            AbortIo();
        }

        private bool TryTransition(SpeechRecognizerSocketState from, SpeechRecognizerSocketState to)
            => Interlocked.CompareExchange(ref currentSpeechRecognizerSocketState, (int)to, (int)from) == (int)from;

        /// <summary>
        /// Moves any state before Closing to Closing. Returns true only to the caller that made the
        /// move, and false when the state is already Closing or later.
        /// </summary>
        private bool TryBeginClosing()
        {
            int current;
            for (var observed = Volatile.Read(in currentSpeechRecognizerSocketState); observed < (int)SpeechRecognizerSocketState.Closing; observed = current)
            {
                current = Interlocked.CompareExchange(
                    ref currentSpeechRecognizerSocketState,
                    (int)SpeechRecognizerSocketState.Closing,
                    observed);
                if (current == observed)
                    return true;
            }
            return false;
        }

        private bool IsExpectedInterruption()
            => Volatile.Read(in error) is not null || abort.IsCancellationRequested;

        /// <summary>
        /// The ObjectDisposedException catches cover stops that arrive after cleanup disposed the
        /// token sources but before it sets the final state.
        /// </summary>
        private void AbortIo()
        {
            CancelSending();
            try
            {
                abort.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
            try
            {
                socket.Abort();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void CancelSending()
        {
            try
            {
                stopSending.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void CancelHeartbeat()
        {
            try
            {
                stopHeartbeat.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private bool IsLogEnabled(LogLevel level)
        {
            var minimum = MinimumLogLevel;
            // None turns off all logging; with a Warning minimum, for example, Error entries pass
            // and Information entries are dropped.
            return minimum != LogLevel.None && level >= minimum;
        }

        private void Log(LogLevel level, string name, string message)
        {
            if (!IsLogEnabled(level))
                return;

            // The sequence number rises across threads. With drop-oldest mode the write fails only
            // after cleanup completes the channel, and such entries are lost.
            var log = new SpeechRecognizerSocketLogEntry(Interlocked.Increment(ref logSequence), clock.GetUtcNow(), level, name, message);
            if (logs.Writer.TryWrite(log))
                statistics.LogWritten();
        }

        private static SpeechRecognizerSocketOptions ValidateAndCopy(SpeechRecognizerSocketOptions options)
        {
            static void PositiveTimeout(TimeSpan value, string name)
            {
                // Each timeout must be positive and at most uint.MaxValue - 1 milliseconds, the
                // longest delay the timer and cancellation source accept.
                if (value <= TimeSpan.Zero || value.TotalMilliseconds > uint.MaxValue - 1)
                    throw new ArgumentOutOfRangeException(name, "A positive, finite timer duration is required.");
            }
            PositiveTimeout(options.ConnectTimeout, nameof(options.ConnectTimeout));
            PositiveTimeout(options.HeartbeatInterval, nameof(options.HeartbeatInterval));
            PositiveTimeout(options.HeartbeatTimeout, nameof(options.HeartbeatTimeout));
            PositiveTimeout(options.CloseTimeout, nameof(options.CloseTimeout));
            PositiveTimeout(options.FinalResultsTimeout, nameof(options.FinalResultsTimeout));
            // For example, a 5 s interval with a 5 s timeout is rejected; the timeout must be
            // strictly longer.
            if (options.HeartbeatTimeout <= options.HeartbeatInterval)
                throw new ArgumentOutOfRangeException(nameof(options.HeartbeatTimeout), "Heartbeat timeout must exceed its interval.");
            if (options.LogCapacity <= 0)
                throw new ArgumentOutOfRangeException(nameof(options.LogCapacity));
            if (options.MaxAudioMessageBytes <= 0)
                throw new ArgumentOutOfRangeException(nameof(options.MaxAudioMessageBytes));
            if (!Enum.IsDefined(options.MinimumLogLevel))
                throw new ArgumentOutOfRangeException(nameof(options.MinimumLogLevel));
            return options with
            {
                Authorization = options.Authorization is null
                    ? null
                    : new AuthenticationHeaderValue(options.Authorization.Scheme, options.Authorization.Parameter)
            };
        }

        /// <summary>
        /// Lifetime is set only on the Connect command, which carries the caller's connect token.
        /// </summary>
        private sealed record SpeechSocketCommand(SpeechSocketMessageKind Kind, byte[] Bytes, CancellationToken Lifetime = default);
    }
}
