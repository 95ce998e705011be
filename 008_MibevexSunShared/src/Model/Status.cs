/*
 * Worker status: a total worker count and the list of recognizer models, read from JSON by
 * Newtonsoft.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Mibevex.Sun.Shared.Model
{
    // This datacontract is used to provide worker status information.

    public class Status
    {
        [JsonProperty(PropertyName = "num_workers_available")]
        public int TotalNumberOfWorkers { get; set; }

        [JsonProperty(PropertyName = "models")]
        public List<RecognizerModel> RecognizerModels { get; set; }

        public Status() { }

        /// <summary>
        /// Takes the models and sets the total to zero; it does not add up their worker counts.
        /// </summary>
        public Status(List<RecognizerModel> recognizerModels)
        {
            TotalNumberOfWorkers = 0;
            RecognizerModels = recognizerModels;
        }
    }
}
