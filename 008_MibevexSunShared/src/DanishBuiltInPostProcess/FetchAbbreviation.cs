/*
 * Fetches abbreviations for one recognizer over HTTP. Both public methods end in Fetch, which
 * sends a bearer-authenticated GET for words ending in a dot and maps the JSON results to their
 * orthography strings. Any failure, whether a non-success status or an exception, is logged and
 * becomes an empty list instead of an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Mibevex.Sun.Shared.Logic.TextNormalization;
using Mibevex.Sun.Shared.Model;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess
{
    public class FetchAbbreviation : IFecthAbbreviation
    {
        private readonly string Server;
        private readonly Guid recognizer_id;
        private readonly string accessToken;
        private readonly ILogger logger;
        private readonly IHttpClientFactory httpClientFactory;

        public FetchAbbreviation(string Server, Guid recognizer_id, string accessToken, ILogger logger, IHttpClientFactory httpClientFactory)
        {
            this.Server = Server;
            this.recognizer_id = recognizer_id;
            this.logger = logger;
            this.httpClientFactory = httpClientFactory;
            this.accessToken = accessToken;
        }

        /// <summary>
        /// Fetch abbreviations from WASR
        /// </summary>
        /// <returns>List of Abbreviations</returns>
        public IList<string> GetAbbreviations()
        {
            // Runs Fetch on the thread pool and blocks on its result for synchronous callers.
            return Task.Run(async () => { return await Fetch(); }).Result;
        }


        /// <summary>
        /// Fetch abbreviations from WASR
        /// </summary>
        /// <returns>List of Abbreviations</returns>
        public async Task<IList<string>> GetAbbreviationsAsync()
        {
            return await Fetch();
        }

        private async Task<IList<string>> Fetch()
        {
            // Trailing slashes on Server are trimmed so that exactly one '/' joins the path. The
            // query asks only for page 1, holding up to 1000 case-sensitive, non-deleted words
            // whose text ends in '.'.
            var url = Server.TrimEnd('/') + $@"/api/Recognizers/{recognizer_id}/Words?page=1&pageSize=1000&showDeletedWords=false&caseSensitive=true&orderBy=0&regex=\.$";
            try
            {
                var httpClient = httpClientFactory.CreateClient();
                logger.LogInformation("fetching abbreviations from {server}", url);
                // The token goes on the headers of the client created just above.
                httpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer {accessToken}");
                var respons = await httpClient.GetAsync(url).ConfigureAwait(false);
                if (respons.IsSuccessStatusCode)
                {
                    // If the body deserializes to null, reading Results throws, and the catch
                    // below turns that into an empty list.
                    return JsonConvert.DeserializeObject<DictionaryWordDTO>(await respons.Content.ReadAsStringAsync().ConfigureAwait(false))
                    .Results.Select(x => x.Orthography).ToList();
                }
                logger.LogError("Could not fetch data from {server}", url);
                logger.LogError(respons.ToString());
            }
            catch (Exception e)
            {
                logger.LogError(e, "Something whent wrong trying to get Abbreviations from dictionaryApi using url: {url}", url);
            }

            return new List<string>();
        }
    }
}
