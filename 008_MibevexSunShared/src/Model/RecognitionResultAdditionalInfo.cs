/*
 * Adds a timestamp and an audio link string to RecognitionResult.
 */
using System;

namespace Mibevex.Sun.Shared.Model
{
    public class RecognitionResultAdditionalInfo : RecognitionResult
    {
        public DateTime TimeStamp { get; set; }
        public string AudioLink { get; set; }
    }
}
