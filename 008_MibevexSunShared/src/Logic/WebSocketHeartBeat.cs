/*
 * Tracks the liveness of a WebSocket connection by polling every 100 ms. SendHeartBeat is raised
 * once HeartBeatRate has passed both since the last beat and since the last outgoing message. The
 * owner calls MessageSend after each send and MessageRecieved on each incoming message. If
 * RetryCount beats go out with no incoming message between them, the next due beat raises Timeout
 * instead and the loop ends.
 */
using System;
using System.Threading.Tasks;

namespace Mibevex.Sun.Shared.Logic
{
    public class WebSocketHeartBeat
    {
        public const string HeartBeatMessage = "__beat__";
        private bool stop;
        private bool isStopped;

        public TimeSpan HeartBeatRate { get; set; } = TimeSpan.FromSeconds(5);
        public int RetryCount { get; set; } = 3;
        private int heartBeatsSendWithoutRespond;
        private bool isStarted;
        private long lastHeartBeatTime;
        private long lastMessageSendTime;

        public event EventHandler SendHeartBeat;
        public event EventHandler Timeout;

        public async Task RunAsync()
        {
            lastHeartBeatTime = DateTime.UtcNow.Ticks;
            isStarted = true;
            try
            {
                while (!stop)
                {
                    await Task.Delay(100);
                    if (IsTimeForHeartBeat())
                    {
                        // With the defaults of 5 s and 3 retries, unanswered beats go out at T,
                        // T+5 and T+10 s, and Timeout fires at about T+15 s.
                        if (heartBeatsSendWithoutRespond < RetryCount)
                        {
                            lastHeartBeatTime = DateTime.UtcNow.Ticks;
                            heartBeatsSendWithoutRespond++;
                            SendHeartBeat?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            Timeout?.Invoke(this, EventArgs.Empty);
                            return;
                        }
                    }
                }
            }
            finally
            {
                isStopped = true;
            }
        }

        public bool IsTimeForHeartBeat()
        {
            var now = DateTime.UtcNow.Ticks;
            var lastHeartbeatDidTimeOut = now - lastHeartBeatTime > HeartBeatRate.Ticks;
            if (lastHeartbeatDidTimeOut)
            {
                // Any message sent within the last HeartBeatRate postpones the beat, so beats are
                // sent only when nothing else went out recently.
                return now - lastMessageSendTime > HeartBeatRate.Ticks;
            }

            return false;
        }

        public void MessageRecieved()
        {
            heartBeatsSendWithoutRespond = 0;
        }

        public void MessageSend()
        {
            lastMessageSendTime = DateTime.UtcNow.Ticks;
        }

        public async Task Stop(System.Threading.CancellationToken cancellationToken)
        {
            stop = true;
            // Returns at once if RunAsync was never started. Otherwise it waits in 100 ms steps
            // until the loop's finally block has set isStopped, which takes up to one poll
            // interval.
            while (!isStopped && isStarted)
            {
                await Task.Delay(100);
            }
        }
    }
}
