/*
 * Describes a recognizer model as exchanged in JSON, with the same names for Newtonsoft and
 * System.Text.Json. It formats itself as one line for display.
 */
using System;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace Mibevex.Sun.Shared.Model
{
    // This model represents a SAM model for recognizing speech.

    public class RecognizerModel
    {
        [JsonProperty(PropertyName = "id")]
        [JsonPropertyName("id")]
        public Guid Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description")]
        [JsonPropertyName("description")]
        public string Description { get; set; }

        /// <summary>
        /// Date is kept as the raw string and is not parsed into a date type.
        /// </summary>
        [JsonProperty(PropertyName = "date")]
        [JsonPropertyName("date")]
        public string Date { get; set; }

        /// <summary>
        /// The number of workers available for this model. Status holds a total count under the
        /// same JSON key.
        /// </summary>
        [JsonProperty(PropertyName = "num_workers_available")]
        [JsonPropertyName("num_workers_available")]
        public int NumberOfAvailableWorkers { get; set; }

        [JsonProperty(PropertyName = "tag")]
        [JsonPropertyName("tag")]
        public string Tag { get; set; }

        [JsonProperty(PropertyName = "language")]
        [JsonPropertyName("language")]
        public string Language { get; set; }

        /// <summary>
        /// Nullable, so a missing or null recognizer type id stays null instead of becoming
        /// Guid.Empty.
        /// </summary>
        [JsonProperty(PropertyName = "recognizer_type_id")]
        [JsonPropertyName("recognizer_type_id")]
        public Guid? RecognizerTypeId { get; set; }

        [JsonProperty(PropertyName = "recognizer_type_name")]
        [JsonPropertyName("recognizer_type_name")]
        public string RecognizerTypeName { get; set; }

        /// <summary>
        /// A parameterless constructor lets serializers and object initializers create instances.
        /// </summary>
        public RecognizerModel() { }

        /// <summary>
        /// Sets five properties; Tag, Language and the recognizer type fields stay null.
        /// </summary>
        public RecognizerModel(Guid id, string name, string description, string date, int numberOfWorkers)
        {
            Id = id;
            Name = name;
            Description = description;
            Date = date;
            NumberOfAvailableWorkers = numberOfWorkers;
        }

        public override string ToString()
        {
            return $"Name: {Name}, Tag: {Tag}, Id: {Id}, Available Workers: {NumberOfAvailableWorkers}, Language: {Language}, Date: {Date}, Description: {Description}";
        }
    }
}
