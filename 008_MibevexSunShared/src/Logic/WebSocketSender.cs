/*
 * Serializes outgoing WebSocket messages through a BufferBlock queue. Send only enqueues; a single
 * consumer task, launched by Start, dequeues each item, writes it as one or more 8 KB frames and
 * raises OnMessageSent. Because only the consumer writes to the socket, sends never overlap. Stop
 * completes the queue, lets the consumer drain it for up to 2 s before cancelling, and waits for
 * it to finish. CloseConnection calls Stop first and then performs the close handshake.
 */
using Mibevex.Sun.Shared.Interface;
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace Mibevex.Sun.Shared.Logic
{
    public class WebSocketSender : IWebSocketSender
    {
        private readonly WebSocket socket;
        private const int bufferSize = 1024 * 8; //8kb
        private readonly object lockObject = new object();
        private readonly BufferBlock<(byte[] bytes, WebSocketMessageType webSocketMessageType)> queue = new BufferBlock<(byte[] bytes, WebSocketMessageType webSocketMessageType)>();
        private readonly CancellationTokenSource tokenSource = new CancellationTokenSource();

        public event EventHandler OnMessageSent;
        private bool isStarted;
        private bool isStopped;

        public WebSocketSender(WebSocket socket)
        {
            this.socket = socket;
        }

        public void Send(byte[] bytes)
        {
            Send(bytes, WebSocketMessageType.Binary);
        }

        public void Send(string message)
        {
            var bytes = Encoding.UTF8.GetBytes(message);
            Send(bytes, WebSocketMessageType.Text);
        }

        public void Send(byte[] bytes, WebSocketMessageType webSocketMessageType)
        {
            // Once Stop has completed the queue, Post returns false and the message is dropped
            // without an error.
            queue.Post((bytes, webSocketMessageType));
        }

        public void Start()
        {
            // The lock makes a second Start, even from another thread, throw instead of launching
            // a second consumer.
            lock (lockObject)
            {
                if (isStarted)
                {
                    throw new Exception("The WebSocketSender have already been started.");
                }
                isStarted = true;
            }

            var cancellationToken = tokenSource.Token;
            Task.Run(async () => await SendConsumer(cancellationToken));
        }

        private async Task SendConsumer(CancellationToken cancellationToken)
        {
            try
            {
                // Ends when the socket leaves Open, or once the queue that Stop completes is empty.
                while (socket.State == WebSocketState.Open && await queue.OutputAvailableAsync(cancellationToken))
                {
                    var item = await queue.ReceiveAsync(cancellationToken);
                    await SendAsync(item.bytes, item.webSocketMessageType, cancellationToken);
                    // Raised after every dequeued item, including an empty array that produced no
                    // frames.
                    OnMessageSent?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (TaskCanceledException)
            {   //This is fine

            }
            catch (Exception)
            {
                //Usually thrown when the socket is forcefully closed, can safely be ignored.
            }
            finally
            {
                // Set on every exit path, so the wait loop in Stop can return.
                isStopped = true;
            }
        }

        public async Task CloseConnection(CancellationToken cancellationToken)
        {
            await Stop(cancellationToken);
            // Only the Open, CloseReceived and CloseSent states allow CloseAsync; in any other
            // state there is nothing to close.
            if (socket.State != WebSocketState.Open && socket.State != WebSocketState.CloseReceived && socket.State != WebSocketState.CloseSent)
            {
                return;
            }
            try
            {
                // Errors from the close handshake are swallowed, so CloseConnection does not throw
                // when the socket fails while closing.
                await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
            }
            catch (Exception)
            {
            }
        }

        private async Task SendAsync(byte[] bytes, WebSocketMessageType messageType, CancellationToken cancellationToken)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes));
            }
            // An exception here ends the consumer loop through its catch blocks, and any remaining
            // queued items are never sent.
            if (socket.State != WebSocketState.Open)
            {
                throw new Exception("Connection is not open.");
            }
            var messageLength = bytes.Length;
            // For example, 20000 bytes gives ceil(20000 / 8192) = 3 frames of 8192, 8192 and 3616
            // bytes, and only the last frame sets endOfMessage. An empty array gives zero frames.
            var messagesCount = (int)Math.Ceiling((double)messageLength / bufferSize);
            for (var idx = 0; idx < messagesCount; idx++)
            {
                var offset = bufferSize * idx;
                var count = bufferSize;
                var lastMessage = idx + 1 == messagesCount;

                if (count * (idx + 1) > messageLength)
                {
                    count = messageLength - offset;
                }

                await socket.SendAsync(new ArraySegment<byte>(bytes, offset, count), messageType, lastMessage, cancellationToken);
            }
        }

        public async Task Stop(CancellationToken cancellationToken)
        {
            if (isStopped)
            {
                return;
            }

            queue.Complete();
            // Queued items keep being sent until the 2 s cancellation fires; anything still queued
            // at that point is dropped.
            tokenSource.CancelAfter(TimeSpan.FromSeconds(2));
            // If Start was never called there is no consumer, and the method returns at once.
            while (!isStopped && isStarted)
            {
                await Task.Delay(20);
            }
        }
    }
}
