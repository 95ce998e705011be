/*
 * Contract for a raw WebSocket client: connect to Uri, run the receive loop, send binary or text,
 * and close. Incoming text and binary messages, errors and close reasons arrive as events, and
 * State reports the socket state.
 */
using System;
using System.ComponentModel;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace Mibevex.Sun.Shared.Interface
{
    public interface IClientWebSocketHandler : IDisposable, INotifyPropertyChanged
    {
        Uri Uri { get; }
        WebSocketState State { get; }

        event EventHandler<string> OnClose;
        event EventHandler<Exception> OnError;
        event EventHandler<string> OnTextMessage;
        event EventHandler<byte[]> OnBinaryMessage;

        Task ConnectAsync(CancellationToken cancellationToken);
        Task RunAsync(CancellationToken cancellationToken);
        Task CloseAsync(CancellationToken cancellationToken);
        void Send(byte[] bytes);
        void Send(string message);
    }
}
