/*
 * Immutable record that bundles an instance name, host, port and log folder into one value with
 * value equality.
 */
namespace Mibevex.SunWin.Logic.LocalInference;

public sealed record LocalWorkerLaunchContext(
    string InstanceName,
    string Host,
    int Port,
    string LogFolder
);
