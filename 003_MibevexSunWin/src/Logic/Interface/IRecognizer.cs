/*
 * Contract for a speech recognizer. RunAsync takes a microphone, its name and a cancellation
 * token, and results arrive through OnRecognition. OnAudioInputStopped signals that the input has
 * ended. Stop and ForceStopAsync end a run, while State and RecognizerModel describe the
 * recognizer, which also raises property change notifications.
 */
using Mibevex.AudioIn;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Model;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace Mibevex.SunWin.Logic.Interface;

public interface IRecognizer : INotifyPropertyChanged, IDisposable
{
  event EventHandler<RecognitionResult>? OnRecognition;
  event EventHandler? OnAudioInputStopped;

  AvailableRecognizerModel RecognizerModel { get; }
  RecognizerState State { get; }

  Task RunAsync(IMicrophone microphone, string microphoneName, CancellationToken cancellationToken);
  Task ForceStopAsync(CancellationToken cancellationToken);
  void Stop();
}
