/*
 * Recognizer identity held as strings. Each property has the same name for JSON through Newtonsoft
 * and for CSV columns through CsvColumn attributes.
 */
using CsvHelper;
using Newtonsoft.Json;

namespace Mibevex.Sun.Shared.Model
{
    public class RecognizerDto
    {
        [JsonProperty("recognizer_Id")]
        [CsvColumn("recognizer_Id")]
        public string RecognizerId { get; set; }

        [JsonProperty("recognizer_Name")]
        [CsvColumn("recognizer_Name")]
        public string RecognizerName { get; set; }

        [JsonProperty("recognizer_Tag")]
        [CsvColumn("recognizer_Tag")]
        public string RecognizerTag { get; set; }
    }
}
