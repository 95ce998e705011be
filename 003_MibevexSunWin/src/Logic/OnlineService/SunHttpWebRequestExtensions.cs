/*
 * Extension methods that read an HTTP response body into a byte array, optionally reporting
 * progress as a fraction of the declared content length and honouring cancellation. The three
 * shorter overloads only fill in a null progress or an empty token and delegate to the full
 * overload.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Mibevex.SunWin.Logic.OnlineService
{
    public static class SunHttpWebRequestExtensions
    {
        public static async Task<byte[]> DownloadResponseAsync(this HttpResponseMessage response)
        {
            return await response.DownloadResponseAsync(null, CancellationToken.None);
        }

        public static async Task<byte[]> DownloadResponseAsync(this HttpResponseMessage response, IProgress<float> progress)
        {
            return await response.DownloadResponseAsync(progress, CancellationToken.None);
        }

        public static async Task<byte[]> DownloadResponseAsync(this HttpResponseMessage response, CancellationToken cancellationToken)
        {
            return await response.DownloadResponseAsync(null, cancellationToken);
        }

        public static async Task<byte[]> DownloadResponseAsync(this HttpResponseMessage response, IProgress<float> progress, CancellationToken cancellationToken)
        {
            // A missing Content-Length header becomes 0, which switches off progress reporting
            // below.
            var contentLength = response.Content.Headers.ContentLength.GetValueOrDefault();
            using (var responseStream = await response.Content.ReadAsStreamAsync(cancellationToken))
            using (var ms = new MemoryStream())
            {
                var buffer = new byte[4096];
                long totalRecievedBytes = 0;
                int bytesRead;
                // Reads in 4096-byte chunks until ReadAsync returns 0, which marks the end of the
                // stream.
                while ((bytesRead = await responseStream.ReadAsync(buffer, 0, buffer.Length)) != 0)
                {
                    ms.Write(buffer, 0, bytesRead);
                    totalRecievedBytes += bytesRead;

                    if (contentLength > 0)
                    {
                        // The fraction is the bytes read so far over the declared length, for
                        // example 8192 of 16384 reports 0.5.
                        progress?.Report((float)totalRecievedBytes / contentLength);
                    }

                    // Cancellation is checked after each chunk is buffered, so a cancelled
                    // download throws and the bytes already read are discarded with the memory
                    // stream.
                    cancellationToken.ThrowIfCancellationRequested();
                }

                // Returns a copy of everything buffered, or an empty array if the body had no
                // bytes.
                return ms.ToArray();
            }
        }
    }
}
