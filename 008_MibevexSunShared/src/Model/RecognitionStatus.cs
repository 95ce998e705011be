namespace Mibevex.Sun.Shared.Model
{
    /// <summary>
    /// Values of RecognitionResult.Status, which is a plain number on the wire; 0 is a result
    /// recognised without error.
    /// </summary>
    public static class RecognitionStatus
    {
        public const int Success = 0;
    }
}
