/*
 * Contract for a receive loop that raises events for text, binary and close messages and for
 * heartbeats.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Mibevex.Sun.Shared.Interface
{
    public interface IWebSocketReceiver
    {
        event EventHandler<string> OnTextMessage;
        event EventHandler<byte[]> OnBinaryMessage;
        event EventHandler<string> OnCloseMessage;
        event EventHandler OnHeartBeat;
        Task RunAsync(CancellationToken cancellationToken);
    }
}
