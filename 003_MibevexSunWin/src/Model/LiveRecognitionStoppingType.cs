/*
 * How live recognition stops: at once, or after waiting for recognition.
 */
namespace Mibevex.SunWin.Model;

public enum LiveRecognitionStoppingType
{
  StopImmediately,
  WaitForRecognition
}
