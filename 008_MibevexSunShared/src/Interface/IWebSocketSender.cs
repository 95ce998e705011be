/*
 * Contract for a sender that is started and stopped, queues text or binary messages, closes the
 * connection, and raises an event per sent message.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace Mibevex.Sun.Shared.Interface
{
    public interface IWebSocketSender
    {
        void Send(byte[] bytes);
        void Send(string message);
        void Send(byte[] bytes, WebSocketMessageType webSocketMessageType);
        Task CloseConnection(CancellationToken cancellationToken);
        void Start();
        Task Stop(CancellationToken cancellationToken);
        event EventHandler OnMessageSent;
    }
}
