/*
 * Creates a Wav2vec worker API client for a given base address.
 */
using Mibevex.Wav2vecWorker.ApiClient;
using System;

namespace Mibevex.SunWin.Logic.Interface;

public interface IWav2vecWorkerClientFactory
{
  public const string ClientName = "Wav2vecWorker";

  IWav2vecWorkerClient Create(Uri baseAddress);
}
