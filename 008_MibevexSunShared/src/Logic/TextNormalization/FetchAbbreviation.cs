/*
 * Loads abbreviations for one recognizer from a remote dictionary API over HTTP. Both public
 * methods go through Fetch: GetAbbreviations blocks on it through Task.Run, and
 * GetAbbreviationsAsync awaits it. Fetch does not pass failures to the caller. A non-success
 * status or a caught exception is logged and ends in an empty list, so an empty result can mean
 * either no entries or a failed request.
 */
using Mibevex.Sun.Shared.Model;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Mibevex.Sun.Shared.Logic.TextNormalization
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

        public IList<string> GetAbbreviations()
        {
            return Task.Run(async () => await Fetch()).Result;
        }

        public async Task<IList<string>> GetAbbreviationsAsync()
        {
            return await Fetch();
        }

        private async Task<IList<string>> Fetch()
        {
            // Requests only the first page of up to 1000 words, case-sensitive and without deleted
            // words. The server filters them by the regex \.$, so only entries ending in a dot
            // come back. A trailing slash on Server is trimmed so the path joins with exactly one
            // slash.
            string url = Server.TrimEnd('/') + string.Format("/api/Recognizers/{0}/Words?page=1&pageSize=1000&showDeletedWords=false&caseSensitive=true&orderBy=0&regex=\\.$", recognizer_id);
            try
            {
                var httpClient = httpClientFactory.CreateClient();
                logger.LogInformation("fetching abbreviations from {server}", url);
                // A new client is created on each call, so the bearer header is added once per
                // client.
                httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
                var response = await httpClient.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    var json = JsonConvert.DeserializeObject<DictionaryWordDTO>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                    // Only each result's Orthography is kept.
                    return json.Results.Select(x => x.Orthography).ToList();
                }

                logger.LogError("Could not fetch data from {server}", url);
                logger.LogError(response.ToString());
            }
            catch (Exception e)
            {
                logger.LogError(e, "Something whent wrong trying to get Abbreviations from dictionaryApi using url: {url}", url);
            }

            return new List<string>();
        }
    }
}
