/*
 * Records one recognition result with its time and the model that produced it.
 */
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.Service
{
    public record RecognitionHistoryItem(DateTimeOffset Timestamp, AvailableRecognizerModel Model, RecognitionResult Recognition);
}
