/*
 * Holds a dictionary backend URL, which must be set at creation.
 */
namespace Mibevex.SunWin.Model
{
    public class DictionaryBackendConnection
    {
        public required string Url { get; set; }
    }
}
