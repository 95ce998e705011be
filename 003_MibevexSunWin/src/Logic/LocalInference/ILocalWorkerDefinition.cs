/*
 * Describes a kind of local worker: its names, executable and required arguments, how managed
 * arguments are filled in from a launch context, how its log file is found, its start fields and
 * how a probe is created.
 */
using System;
using System.Collections.Generic;

namespace Mibevex.SunWin.Logic.LocalInference;

public interface ILocalWorkerDefinition
{
  string WorkerType { get; }
  string DisplayName { get; }
  string ExecutableFileName { get; }
  IReadOnlyList<string> RequiredArguments { get; }

  void ApplyManagedArguments(WorkerArguments arguments, LocalWorkerLaunchContext context);
  string? TryFindLogFile(WorkerArguments arguments, string installFolder, DateTime startedAt);
  LocalWorkerStartFields StartFields { get; }
  ILocalWorkerProbe CreateProbe(Uri baseAddress);
}
