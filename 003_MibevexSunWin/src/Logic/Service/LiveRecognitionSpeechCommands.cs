/*
 * Speech command modes for live recognition: dictation or mouse grid.
 */
namespace Mibevex.SunWin.Logic.Service;

public enum LiveRecognitionSpeechCommands
{
  Dictation,

  MouseGrid,
}
