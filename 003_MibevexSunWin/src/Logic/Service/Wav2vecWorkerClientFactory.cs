/*
 * Creates Wav2vecWorker API clients for a given absolute base address. Each client gets its own
 * HttpClient from the factory's "Wav2vecWorker" named client.
 */
using Mibevex.Sun.Shared.Interface;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.Wav2vecWorker.ApiClient;
using System;
using System.Net.Http;

namespace Mibevex.SunWin.Logic.Service;

public sealed class Wav2vecWorkerClientFactory : IWav2vecWorkerClientFactory
{
    private IHttpClientFactory httpClientFactory;

    public Wav2vecWorkerClientFactory(IHttpClientFactory httpClientFactory)
    {
        this.httpClientFactory = httpClientFactory;
    }

    public IWav2vecWorkerClient Create(Uri baseAddress)
    {
        ArgumentNullException.ThrowIfNull(baseAddress, nameof(baseAddress));
        if (!baseAddress.IsAbsoluteUri)
        {
            throw new ArgumentException($"The Wav2vecWorker address must be absolute: '{baseAddress}'", nameof(baseAddress));
        }
        if (!baseAddress.AbsolutePath.EndsWith('/'))
        {
            UriBuilder uriBuilder = new(baseAddress);
            uriBuilder.Path = baseAddress.AbsolutePath + "/";
            baseAddress = uriBuilder.Uri;
        }

        HttpClient httpClient = httpClientFactory.CreateClient("Wav2vecWorker");
        httpClient.BaseAddress = baseAddress;

        // The client is built without an authentication token service.
        return new Wav2vecWorkerClient((IAuthenticationTokenService)null, httpClient);
    }
}
