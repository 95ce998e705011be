/*
 * Creates a speech recognizer socket for a URL, a set of options and a model name.
 */
using Mibevex.SunWin.Logic.Interface;
using System;

namespace Mibevex.SunWin.Logic.OnlineService;

public interface ISpeechRecognizerSocketFactory
{
  ISpeechRecognizerSocket Create(Uri url, SpeechRecognizerSocketOptions options, string modelName);
}
