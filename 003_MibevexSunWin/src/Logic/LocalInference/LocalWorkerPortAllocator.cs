using System.Net.NetworkInformation;

namespace Mibevex.SunWin.Logic.LocalInference
{
    /// <summary>
    /// Hands out a free TCP port to each started local worker.
    ///
    /// Every worker of the machine must listen on a distinct port, and the one of a previous Sun session can still be
    /// running - either because it is still shutting down or because it was left running - so the check relies on what
    /// the machine really listens on, not only on the workers Sun started.
    /// </summary>
    public sealed class LocalWorkerPortAllocator
    {
        private readonly object lockObject = new object();
        private readonly HashSet<int> reserved = new();
        private readonly Func<int, bool> isPortInUse;

        public LocalWorkerPortAllocator(int firstPort, int lastPort, Func<int, bool>? isPortInUse = null)
        {
            // Both ends are inclusive; e.g. 5000-5009 holds ten ports.
            if (firstPort < 1 || lastPort > 65535 || firstPort > lastPort)
                throw new ArgumentOutOfRangeException(nameof(firstPort), $"Invalid port range {firstPort}-{lastPort}");
            FirstPort = firstPort;
            LastPort = lastPort;
            this.isPortInUse = isPortInUse ?? IsListening;
        }

        public int FirstPort { get; }
        public int LastPort { get; }

        /// <summary>Ports currently reserved by Sun for its own workers</summary>
        public IReadOnlyCollection<int> ReservedPorts
        {
            get { lock (lockObject) { return reserved.OrderBy(p => p).ToList(); } }
        }

        /// <summary>
        /// Reserves the given port, or the first free one of the range.
        /// </summary>
        public int Reserve(int? requestedPort = null)
        {
            // The reserved-set check and the listener check happen under one lock, so two
            // concurrent calls can't receive the same port.
            lock (lockObject)
            {
                if (requestedPort is { } wanted)
                {
                    // An explicitly requested port is never swapped for another one; a clash
                    // throws instead.
                    if (reserved.Contains(wanted))
                        throw new InvalidOperationException($"Port {wanted} is already used by another local worker");
                    if (isPortInUse(wanted))
                        throw new InvalidOperationException($"Port {wanted} is already used by another program");
                    reserved.Add(wanted);
                    return wanted;
                }
                for (var port = FirstPort; port <= LastPort; port++)
                {
                    // The lowest free port wins, so a released port is handed out again before
                    // higher ones.
                    if (!reserved.Contains(port) && !isPortInUse(port))
                    {
                        reserved.Add(port);
                        return port;
                    }
                }
                throw new InvalidOperationException($"No free port for a local worker in the range {FirstPort}-{LastPort}");
            }
        }

        /// <summary>Releases the port once the worker stopped; the next <see cref="Reserve"/> can then reuse it</summary>
        public void Release(int port)
        {
            lock (lockObject)
            {
                // Releasing a port that is not reserved does nothing.
                reserved.Remove(port);
            }
        }

        /// <summary>True when any program listens on the TCP port</summary>
        private static bool IsListening(int port) =>
            IPGlobalProperties.GetIPGlobalProperties()
                .GetActiveTcpListeners()
                .Any(endpoint => endpoint.Port == port);
    }
}
