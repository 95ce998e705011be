/*
 * Reads messages from a WebSocket until it leaves the Open state or a read fails, reassembling
 * fragmented frames into one payload per message. Each complete message is dispatched by type: the
 * heart-beat text raises OnHeartBeat, other text raises OnTextMessage, binary raises
 * OnBinaryMessage, and a close frame raises OnCloseMessage. All events except the close event run
 * on the receive loop itself, so a slow handler delays further reads.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Mibevex.Sun.Shared.Interface;

namespace Mibevex.Sun.Shared.Logic
{
    public class WebSocketReceiver : IWebSocketReceiver
    {
        private readonly ILogger logger;
        private readonly WebSocket socket;
        private readonly string logPrefix;
        private const int bufferSize = 1024 * 8; //8kb

        public event EventHandler<string> OnCloseMessage;
        public event EventHandler<string> OnTextMessage;
        public event EventHandler<byte[]> OnBinaryMessage;
        public event EventHandler OnHeartBeat;

        public WebSocketReceiver(WebSocket socket, string logPrefix, ILogger logger)
        {
            this.socket = socket;
            this.logPrefix = logPrefix;
            this.logger = logger;
        }

        public async Task RunAsync(CancellationToken cancellationToken)
        {
            // One 8 KB buffer is reused for every frame. Its bytes are copied into the per-message
            // stream before the next read overwrites them.
            var buffer = new ArraySegment<byte>(new byte[bufferSize]);
            WebSocketReceiveResult result = null;
            logger.LogDebug("{logPrefix}Socket Receive Handler is started.", logPrefix);
            var isConnectionClosed = false;
            while (socket.State == WebSocketState.Open && !isConnectionClosed)
            {
                using (var stream = new MemoryStream())
                {
                    result = null;
                    // Loops over frames until one reports EndOfMessage. A 20000-byte message
                    // arrives in at least three reads of up to 8192 bytes, all appended to the
                    // same stream.
                    do
                    {
                        try
                        {
                            // Each read gets its own 7.5 s timeout, linked with the caller's
                            // token, so a quiet connection wakes the loop regularly.
                            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(7.5));
                            using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeout.Token);
                            result = await socket.ReceiveAsync(buffer, cancellationTokenSource.Token);
                        }
                        catch (Exception e) when ((e is OperationCanceledException || e is TaskCanceledException) && !cancellationToken.IsCancellationRequested)
                        {
                            // The continue jumps to the loop condition. With result still null, or
                            // holding a partial message, reading resumes into the same stream.
                            continue; //timeout
                        }
                        catch (Exception e)
                        {
                            // Cancellation by the caller, and any other failure, mark the
                            // connection closed and end both loops.
                            logger.LogDebug(e, "{logPrefix} The connection have been closed abruptly", logPrefix);
                            isConnectionClosed = true;
                            break;
                        }
                        stream.Write(buffer.Array, buffer.Offset, result.Count);
                    }
                    while (result == null || (result != null && !result.EndOfMessage));

                    if (isConnectionClosed)
                    {
                        break;
                    }
                    // Rewinds the stream so the reader and ToArray start at the first byte.
                    stream.Seek(0, SeekOrigin.Begin);
                    if (result.MessageType == WebSocketMessageType.Text)
                    {
                        using var reader = new StreamReader(stream, System.Text.Encoding.UTF8);
                        HandleTextMessage(reader.ReadToEnd());
                    }
                    else if (result.MessageType == WebSocketMessageType.Binary)
                    {
                        HandleBinaryMessage(stream.ToArray());
                    }
                    else if (result.MessageType == WebSocketMessageType.Close)
                    {
                        logger.LogDebug("{logPrefix} Received a Close Message from connected party.", logPrefix);

                        // After a close frame the socket is no longer Open, so the outer loop ends
                        // after this dispatch.
                        HandleCloseMessage(result);
                    }
                }
            }
        }

        private void HandleCloseMessage(WebSocketReceiveResult result)
        {
            // The close event is raised on a thread-pool task, so its handler runs apart from the
            // receive loop and RunAsync can return without waiting for it.
            Task.Run(() => OnCloseMessage?.Invoke(this, $"Status: {result?.CloseStatus}, " + $"Description: {result?.CloseStatusDescription}"));
        }

        private void HandleBinaryMessage(byte[] binary)
        {
            OnBinaryMessage?.Invoke(this, binary);
        }

        private void HandleTextMessage(string text)
        {
            // Heart-beat text is consumed here; it is neither logged nor passed to OnTextMessage.
            if (text == WebSocketHeartBeat.HeartBeatMessage)
            {
                OnHeartBeat?.Invoke(this, EventArgs.Empty);
                return;
            }
            logger.LogDebug("{logPrefix} Received Text Message: {text}", logPrefix, text);
            OnTextMessage?.Invoke(this, text);
        }
    }
}
