namespace Mibevex.SunWin.Model;

public enum RecognizerState
{
  Offline,
  /// <summary> Sert to recognizer is ready to start recognition. </summary>
  Ready,
  /// <summary> Sert to recognizer is ready, but still connects so long. USed more for a better user feedback. </summary>
  Connecting,
  /// <summary> When recognizer is currently dictating. Use Process Audio. </summary>
  Dictating,
  /// <summary>
  /// End of stream: audio input is finished and only final results may still arrive.
  /// </summary>
  Eos
}
