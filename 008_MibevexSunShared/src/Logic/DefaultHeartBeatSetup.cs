/*
 * Connects a WebSocketHeartBeat to a receiver and a sender. Any incoming text, binary or heartbeat
 * message counts as a received message, and each sent message is reported to the heartbeat. A
 * server close message stops the heartbeat. The owner calls RunAsync to start the heartbeat and
 * Stop to end it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Mibevex.Sun.Shared.Interface;

namespace Mibevex.Sun.Shared.Logic
{
    public class DefaultHeartBeatSetup
    {
        private readonly WebSocketHeartBeat heartBeat;
        private readonly IWebSocketReceiver receiver;
        private readonly IWebSocketSender sender;

        public DefaultHeartBeatSetup(WebSocketHeartBeat heartBeat, IWebSocketReceiver receiver, IWebSocketSender sender)
        {
            this.heartBeat = heartBeat;
            this.receiver = receiver;
            this.sender = sender;

            // Beats go through the ordinary send queue as the text "__beat__", so they also raise
            // OnMessageSent below.
            heartBeat.SendHeartBeat += delegate(object s, EventArgs e) { sender.Send("__beat__"); };
            receiver.OnTextMessage += delegate(object s, string e) { heartBeat.MessageRecieved(); };
            receiver.OnBinaryMessage += delegate(object s, byte[] e) { heartBeat.MessageRecieved(); };
            receiver.OnHeartBeat += delegate(object s, EventArgs e) { heartBeat.MessageRecieved(); };
            // Stop runs on the thread pool so the receiver's event handler does not wait for the
            // heartbeat to finish.
            receiver.OnCloseMessage += delegate (object s, string e) { _ = Task.Run(async () => await Stop(CancellationToken.None)); };
            sender.OnMessageSent += delegate(object s, EventArgs e) { heartBeat.MessageSend(); };
        }

        public async Task RunAsync()
        {
            await heartBeat.RunAsync();
        }
        
        public async Task Stop(CancellationToken cancellationToken)
        {
            await heartBeat.Stop(cancellationToken);
        }
    }
}
