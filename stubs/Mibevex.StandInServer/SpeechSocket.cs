// Stand-in for the master's speech websocket /client/ws/speech (see StandInServer.cs), as the
// client's SpeechRecognizerSocket and OnlineRecognizer use it: raw PCM in, "__beat__" both ways,
// RecognitionResult JSON out (one final result per voiced stretch, partials while it lasts),
// "EOS" ends the input and the server then closes normally.

using System.Globalization;
using System.Net.WebSockets;
using System.Text;
using System.Text.RegularExpressions;
using Mibevex.Sun.Shared.Model;

namespace Mibevex.StandInServer;

public static partial class SpeechSocket
{
    private const string Heartbeat = "__beat__";
    private const string Eos = "EOS";
    private const string UnknownWord = "<unk>";

    public static async Task HandleAsync(HttpContext context, StandInState state)
    {
        if (!context.WebSockets.IsWebSocketRequest)
        {
            context.Response.StatusCode = StatusCodes.Status400BadRequest;
            return;
        }
        var userName = StandInServer.GetUser(context, state);
        if (userName is null)
        {
            context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            return;
        }
        var query = context.Request.Query;
        if (!Guid.TryParse(query["model-id"], out var modelId) || state.FindRecognizer(modelId) is not { } recognizer)
        {
            context.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }
        if (!TryParseContentType(query["content-type"], out var sampleRate, out var channels))
        {
            context.Response.StatusCode = StatusCodes.Status400BadRequest;
            return;
        }
        var sessionId = Guid.TryParse(query["session-id"], out var requested) ? requested : Guid.NewGuid();
        // A session id may come back after its socket closed (the new audio replaces the old);
        // two sockets at once on one session are refused.
        if (state.FindSession(sessionId) is { IsOpen: true })
        {
            context.Response.StatusCode = StatusCodes.Status409Conflict;
            return;
        }

        using var socket = await context.WebSockets.AcceptWebSocketAsync();
        var session = state.OpenSession(new SpeechSession
        {
            Id = sessionId,
            UserName = userName,
            ModelId = modelId,
            OperatingSystem = query["OS"],
            Microphone = query["microphone"],
            Application = query["Application"],
            IsWordReport = bool.TryParse(query["IsWordReport"], out var isWordReport) && isWordReport,
            Started = state.Now,
            SampleRate = sampleRate,
            Channels = channels
        });
        var pronunciations = AcousticPronunciations.Read(state.GetSpeechCommandsFor(userName, recognizer.RecognizerTypeId), state.Options);
        var segmenter = new VoicedSegmenter(sampleRate, channels, state.Options);
        using var sendLock = new SemaphoreSlim(1, 1);
        using var stopHeartbeat = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted);
        var heartbeat = SendHeartbeatsAsync(socket, sendLock, state.Options.HeartbeatInterval, stopHeartbeat.Token);
        try
        {
            await ReceiveAsync(socket, sendLock, state, session, segmenter, pronunciations, context.RequestAborted);
        }
        catch (Exception exception) when (exception is WebSocketException or OperationCanceledException)
        {
            // The client went away without a close handshake.
        }
        catch (Exception)
        {
            if (socket.State is WebSocketState.Open or WebSocketState.CloseReceived)
            {
                await socket.CloseOutputAsync(WebSocketCloseStatus.InternalServerError, "Stand-in server error", CancellationToken.None);
            }
            throw;
        }
        finally
        {
            stopHeartbeat.Cancel();
            await heartbeat;
            state.CloseSession(session);
        }
    }

    private static async Task ReceiveAsync(WebSocket socket, SemaphoreSlim sendLock, StandInState state, SpeechSession session,
        VoicedSegmenter segmenter, List<AcousticPronunciation> pronunciations, CancellationToken cancellationToken)
    {
        var buffer = new byte[64 * 1024];
        while (true)
        {
            using var message = new MemoryStream();
            WebSocketReceiveResult received;
            do
            {
                received = await socket.ReceiveAsync(buffer, cancellationToken);
                if (received.MessageType == WebSocketMessageType.Close)
                {
                    // The client closed first (it stopped without end of stream): answer the close.
                    await SendLockedAsync(sendLock, () => socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, cancellationToken));
                    return;
                }
                message.Write(buffer, 0, received.Count);
            } while (!received.EndOfMessage);

            if (received.MessageType == WebSocketMessageType.Binary)
            {
                var pcm = message.GetBuffer().AsSpan(0, (int)message.Length);
                state.AppendAudio(session, pcm);
                await SendResultsAsync(socket, sendLock, session, segmenter.Add(pcm), pronunciations, state.Options, cancellationToken);
                continue;
            }

            var text = Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);
            if (text == Heartbeat)
            {
                await SendTextAsync(socket, sendLock, Heartbeat, cancellationToken);
            }
            else if (text == Eos)
            {
                await SendResultsAsync(socket, sendLock, session, segmenter.Flush(), pronunciations, state.Options, cancellationToken);
                await SendLockedAsync(sendLock, () => socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, Eos, cancellationToken));
                // The client answers with its own close once it has read the results.
                using var closeWait = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                closeWait.CancelAfter(TimeSpan.FromSeconds(10));
                while (socket.State == WebSocketState.CloseSent)
                {
                    var late = await socket.ReceiveAsync(buffer, closeWait.Token);
                    if (late.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }
                }
                return;
            }
            // Any other text (a later decode request, for example) is not used by the stand-in.
        }
    }

    private static async Task SendResultsAsync(WebSocket socket, SemaphoreSlim sendLock, SpeechSession session, List<VoicedSegment> segments,
        List<AcousticPronunciation> pronunciations, StandInOptions options, CancellationToken cancellationToken)
    {
        foreach (var segment in segments)
        {
            var result = CreateResult(session.Id, segment, session.SampleRate, session.Channels, pronunciations, options);
            await SendTextAsync(socket, sendLock, System.Text.Json.JsonSerializer.Serialize(result), cancellationToken);
        }
    }

    /// <summary>
    /// One result for a voiced stretch: the acoustic pronunciation it matches, else one unknown
    /// word; both span the whole stretch.
    /// </summary>
    public static RecognitionResult CreateResult(Guid sessionId, VoicedSegment segment, int sampleRate, int channels,
        List<AcousticPronunciation> pronunciations, StandInOptions options)
    {
        var word = new Word { Orthography = UnknownWord, StartTime = 0, Length = segment.Length, Confidence = segment.VoicedShare };
        double likelihood = 0;
        if (segment.Final && pronunciations.Count > 0)
        {
            var envelope = VoicedSegmenter.Envelope(segment.Pcm, sampleRate, channels, options.FrameLength);
            if (AcousticPronunciations.Match(envelope, pronunciations, options.AcousticPronunciationMatch) is { } match)
            {
                word = new Word
                {
                    Orthography = match.Pronunciation.TriggerText,
                    StartTime = 0,
                    Length = segment.Length,
                    Confidence = match.Similarity,
                    AcousticPronunciation = new Mibevex.Sun.Shared.Model.AcousticPronunciation
                    {
                        AcousticPronunciationId = match.Pronunciation.Id,
                        OriginalOrthography = match.Pronunciation.OriginalOrthography
                    }
                };
                likelihood = Math.Log(match.Similarity);
            }
        }
        return new RecognitionResult
        {
            Id = Guid.NewGuid(),
            SessionId = sessionId,
            Status = 0,
            SegmentStart = segment.Start,
            SegmentLength = segment.Length,
            Result = new Result
            {
                Final = segment.Final,
                Hypotheses =
                [
                    new Hypothesis
                    {
                        Transcript = word.Orthography,
                        ProcessedTranscript = word.Orthography,
                        Likelihood = likelihood,
                        Words = [word],
                        Phones = []
                    }
                ]
            }
        };
    }

    private static async Task SendHeartbeatsAsync(WebSocket socket, SemaphoreSlim sendLock, TimeSpan interval, CancellationToken cancellationToken)
    {
        using var timer = new PeriodicTimer(interval);
        try
        {
            while (await timer.WaitForNextTickAsync(cancellationToken) && socket.State == WebSocketState.Open)
            {
                await SendTextAsync(socket, sendLock, Heartbeat, cancellationToken);
            }
        }
        catch (Exception exception) when (exception is OperationCanceledException or WebSocketException or ObjectDisposedException)
        {
        }
    }

    private static Task SendTextAsync(WebSocket socket, SemaphoreSlim sendLock, string text, CancellationToken cancellationToken) =>
        SendLockedAsync(sendLock, async () =>
        {
            if (socket.State == WebSocketState.Open)
            {
                await socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, cancellationToken);
            }
        });

    private static async Task SendLockedAsync(SemaphoreSlim sendLock, Func<Task> send)
    {
        await sendLock.WaitAsync();
        try
        {
            await send();
        }
        finally
        {
            sendLock.Release();
        }
    }

    /// <summary>
    /// Reads rate and channels from "audio/x-raw, layout=(string)interleaved, rate=(int)16000,
    /// format=(string)S16LE, channels=(int)1"; only S16LE is taken.
    /// </summary>
    public static bool TryParseContentType(string? contentType, out int sampleRate, out int channels)
    {
        sampleRate = 0;
        channels = 0;
        if (string.IsNullOrEmpty(contentType))
        {
            return false;
        }
        var fields = ContentTypeField().Matches(contentType).ToDictionary(x => x.Groups[1].Value, x => x.Groups[2].Value, StringComparer.OrdinalIgnoreCase);
        return contentType.StartsWith("audio/x-raw", StringComparison.OrdinalIgnoreCase) &&
               fields.GetValueOrDefault("format") == "S16LE" &&
               int.TryParse(fields.GetValueOrDefault("rate"), NumberStyles.None, CultureInfo.InvariantCulture, out sampleRate) && sampleRate > 0 &&
               int.TryParse(fields.GetValueOrDefault("channels"), NumberStyles.None, CultureInfo.InvariantCulture, out channels) && channels > 0;
    }

    [GeneratedRegex(@"([\w-]+)=\(\w+\)([^,\s]+)")]
    private static partial Regex ContentTypeField();
}
