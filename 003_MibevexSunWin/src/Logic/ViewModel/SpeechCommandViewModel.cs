/*
 * Edits one speech command: it copies the original command's name, flags, triggers, application
 * filters and actions into observable properties and collections, and builds a new SpeechCommand
 * from them on save. Every property, collection or item change recomputes ContainsChanges by
 * comparing the edits against the untouched original. Audio triggers can be recorded from a
 * microphone into an in-memory WAV capped at 10 seconds, imported from a WAV file, or played back
 * through a WaveOut session. All of these must be 16 kHz, 16-bit mono. Microphone and playback
 * events may arrive off the UI thread, so recording buffers are guarded by a lock and state
 * changes are posted to the WPF dispatcher. The actions can also be test-played after a countdown,
 * and an application filter can be filled in by waiting for another window to gain focus.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Mibevex.AudioIn;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.Service;
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using NAudio.Wave;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public class SpeechCommandViewModel : SpeechCommandItemViewModel
    {
        /// <summary>
        /// Required format for every recorded or imported trigger. ValidateTriggerFormat rejects
        /// anything else with "InvalidFormat", because raw microphone bytes are written without
        /// conversion.
        /// </summary>
        private const int TriggerAudioSampleRate = 16000;
        private const int TriggerAudioBitsPerSample = 16;
        private const int TriggerAudioChannels = 1;
        private const int MaximumTriggerAudioSeconds = 10;
        /// <summary>
        /// Byte cap for recorded PCM data: 16000 samples/s × 1 channel × 2 bytes × 10 s = 320000
        /// bytes. Recording is stopped and saved once the writer reaches it.
        /// </summary>
        private const long MaximumTriggerAudioBytes =
            TriggerAudioSampleRate * TriggerAudioChannels * (TriggerAudioBitsPerSample / 8)
            * MaximumTriggerAudioSeconds;
        /// <summary>
        /// How long IdentifyApplication waits for another application to come into focus before it
        /// gives up.
        /// </summary>
        private static readonly TimeSpan IdentifyApplicationTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Called once per recording to obtain a fresh microphone. The constructor defaults it to a
        /// Microphone with the default settings when none is passed in.
        /// </summary>
        private readonly Func<IMicrophone> createMicrophone;
        /// <summary>
        /// Guards triggerMicrophone, triggerRecordingWriter and triggerRecordingStream between the
        /// microphone's audio callback and FinishTriggerRecording, which may run on different
        /// threads.
        /// </summary>
        private readonly object triggerRecordingLock = new object();
        private IMicrophone triggerMicrophone;
        private MemoryStream triggerRecordingStream;
        private WaveFileWriter triggerRecordingWriter;
        /// <summary>
        /// Non-null only while a recording runs. CanRecordTrigger and CanPlayTrigger use it to
        /// block playback and recording on other triggers.
        /// </summary>
        private TriggerItem recordingTrigger;
        private TriggerItem playingTrigger;
        /// <summary>
        /// The current playback. PlaybackStopped compares against it by reference, so a late event
        /// from an older session does not clear newer state.
        /// </summary>
        private TriggerPlaybackSession triggerPlaybackSession;
        /// <summary>
        /// Set when the byte cap is reached, so that only one UI-thread stop is queued even if more
        /// buffers arrive before it runs.
        /// </summary>
        private bool triggerRecordingStopQueued;

        /// <summary>
        /// Owns one playback's WaveOut device and the reader feeding it. Dispose unhooks the stop
        /// handler and releases both, and it can be reached from the stop path, the error path and
        /// the PlaybackStopped handler.
        /// </summary>
        private sealed class TriggerPlaybackSession : IDisposable
        {
            /// <summary>
            /// 0 until the first Dispose, then 1.
            /// </summary>
            private int disposed;

            public TriggerPlaybackSession(WaveOut device, WaveFileReader reader, TriggerItem item)
            {
                Device = device;
                Reader = reader;
                Item = item;
            }

            public WaveOut Device { get; }
            public WaveFileReader Reader { get; }
            public TriggerItem Item { get; }
            /// <summary>
            /// Assigned by PlayTrigger after construction, because the handler closure needs a
            /// reference to this session.
            /// </summary>
            public EventHandler<StoppedEventArgs> StoppedHandler { get; set; }

            public void Dispose()
            {
                // Interlocked.Exchange lets only the first caller run the body. This covers both
                // the StopTriggerPlayback fallback and the PlaybackStopped handler disposing the
                // same session.
                if (Interlocked.Exchange(ref disposed, 1) != 0) return;

                // The handler is unhooked before the device is disposed, so no further
                // PlaybackStopped callbacks for this session reach the view model.
                if (StoppedHandler != null)
                    Device.PlaybackStopped -= StoppedHandler;

                // The finally block disposes the reader even when disposing the device throws.
                try
                {
                    Device.Dispose();
                }
                finally
                {
                    Reader.Dispose();
                }
            }
        }

        /// <summary>
        /// Carries a localization key suffix such as InvalidFormat, EmptyRecording or TooLong.
        /// Callers show "SpeechCommandView.Audio." + key instead of a generic error.
        /// </summary>
        private sealed class TriggerAudioValidationException : Exception
        {
            public TriggerAudioValidationException(string messageKey)
            {
                MessageKey = messageKey;
            }

            public string MessageKey { get; }
        }

        public RelayCommand AddAudioTriggerCommand { get; }
        public RelayCommand ImportAudioTriggerCommand { get; }
        public RelayCommand RecordTriggerCommand { get; }
        public RelayCommand PlayTriggerCommand { get; }

        /// <summary>
        /// Adds an empty audio trigger row that can then be recorded into. Nothing is added in
        /// read-only mode.
        /// </summary>
        private void AddAudioTrigger(object parameter)
        {
            if (IsReadOnly) return;

            Triggers.Add(CreateTriggerItem(isAudioDraft: true));
        }

        /// <summary>
        /// Lets the user pick one WAV file and adds it as a new audio trigger only after it has
        /// been parsed and validated.
        /// </summary>
        private void ImportAudioTrigger(object parameter)
        {
            if (IsReadOnly) return;

            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = "WAV (*.wav)|*.wav",
                CheckFileExists = true,
                Multiselect = false
            };

            if (dialog.ShowDialog() != true) return;

            try
            {
                // Reading, parsing and validation all happen before Triggers.Add, so any failure
                // leaves the list unchanged.
                byte[] wavAudio = File.ReadAllBytes(dialog.FileName);
                TriggerItem item = CreateTriggerItem(isAudioDraft: true);
                SetValidatedTriggerAudio(item, wavAudio);
                Triggers.Add(item);
            }
            catch (TriggerAudioValidationException exception)
            {
                // Format, length or empty-data problems show the specific message chosen by the
                // exception's key. Any other failure, such as an I/O error or an unparsable WAV
                // header, falls to the generic ImportError below.
                logger.LogWarning(exception, "The imported WAV trigger has an invalid format");
                MessageBox.Show(
                    Localize.Value<string>("SpeechCommandView.Audio." + exception.MessageKey),
                    Localize.Value<string>("SpeechCommandView.Triggers.Title"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
            catch (Exception exception)
            {
                logger.LogWarning(
                    exception,
                    "Could not import a WAV trigger");
                MessageBox.Show(
                    Localize.Value<string>("SpeechCommandView.Audio.ImportError"),
                    Localize.Value<string>("SpeechCommandView.Triggers.Title"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Allowed for an audio trigger that is still in the list, either when no recording runs or
        /// when this same item is recording. In the second case the command acts as the stop
        /// button.
        /// </summary>
        private bool CanRecordTrigger(object parameter)
        {
            return !IsReadOnly
                && parameter is TriggerItem item
                && item.IsAudio
                && Triggers.Contains(item)
                && (recordingTrigger == null || recordingTrigger == item);
        }

        /// <summary>
        /// Blocked during any recording. It also needs stored audio on a trigger that is still in
        /// the list.
        /// </summary>
        private bool CanPlayTrigger(object parameter)
        {
            return recordingTrigger == null
                && parameter is TriggerItem item
                && item.HasAudio
                && Triggers.Contains(item);
        }

        /// <summary>
        /// Works as a toggle. A second invocation on the recording item stops and saves. Otherwise
        /// it stops any playback, opens a new microphone, checks its format and starts writing its
        /// raw bytes into an in-memory WAV.
        /// </summary>
        private void RecordTrigger(object parameter)
        {
            if (!(CanRecordTrigger(parameter) && parameter is TriggerItem item))
            {
                return;
            }

            if (recordingTrigger == item)
            {
                FinishTriggerRecording(saveRecording: true);
                return;
            }

            StopTriggerPlayback();
            // Clears an earlier error on this item before the new attempt.
            item.ErrorMessage = string.Empty;

            try
            {
                triggerMicrophone = createMicrophone();
                // The microphone's format must equal the writer's format below, because bytes are
                // copied as-is. A mismatch throws before any recording state is set.
                ValidateTriggerFormat(
                    triggerMicrophone.GetSampleRate(),
                    triggerMicrophone.GetBitsPerSample(),
                    triggerMicrophone.GetChannels());

                triggerRecordingStream = new MemoryStream();
                triggerRecordingWriter = new WaveFileWriter(
                    triggerRecordingStream,
                    new WaveFormat(TriggerAudioSampleRate, TriggerAudioBitsPerSample, TriggerAudioChannels));

                // State and handlers are set up before StartRecording, so the very first buffer
                // already finds the writer and the active microphone.
                recordingTrigger = item;
                triggerRecordingStopQueued = false;
                triggerMicrophone.OnRawAudioAvailable += TriggerMicrophone_OnRawAudioAvailable;
                triggerMicrophone.OnAudioInputStopped += TriggerMicrophone_OnAudioInputStopped;
                item.IsRecording = true;
                // Other triggers now lose their record and play buttons, and this item's record
                // command becomes the stop button.
                RefreshTriggerCommands();

                triggerMicrophone.StartRecording();
            }
            catch (TriggerAudioValidationException exception)
            {
                // Cleanup releases whatever was created so far, discards it, and clears
                // IsRecording. The error is then shown on the item.
                FinishTriggerRecording(saveRecording: false);
                ShowTriggerAudioError(item, exception.MessageKey, exception);
            }
            catch (Exception exception)
            {
                FinishTriggerRecording(saveRecording: false);
                ShowTriggerAudioError(item, "RecordError", exception);
            }
        }

        /// <summary>
        /// Runs on whatever thread the microphone raises audio on. It writes as much of the buffer
        /// as fits under the byte cap, trimmed to whole sample frames, and when the cap is reached
        /// it queues a single save-and-stop on the UI thread.
        /// </summary>
        private void TriggerMicrophone_OnRawAudioAvailable(object sender, byte[] audio)
        {
            try
            {
                bool shouldStopRecording = false;
                lock (triggerRecordingLock)
                {
                    // Ignores buffers from a microphone that has already been finished or
                    // replaced, because FinishTriggerRecording nulls triggerMicrophone under this
                    // same lock.
                    if (!ReferenceEquals(sender, triggerMicrophone) || triggerRecordingWriter == null) return;

                    // Example: the writer holds 319000 bytes and a 3200-byte buffer arrives,
                    // giving 1000 available, so 1000 are written. Math.Max keeps the count from
                    // going negative. BlockAlign is 2 for 16-bit mono, so a count of 1501 is
                    // trimmed to 1500 and no sample is split.
                    long availableBytes = MaximumTriggerAudioBytes - triggerRecordingWriter.Length;
                    int bytesToWrite = (int)Math.Min(audio.Length, Math.Max(availableBytes, 0));
                    bytesToWrite -= bytesToWrite % triggerRecordingWriter.WaveFormat.BlockAlign;

                    if (bytesToWrite > 0)
                    {
                        triggerRecordingWriter.Write(audio, 0, bytesToWrite);
                    }

                    if (triggerRecordingWriter.Length >= MaximumTriggerAudioBytes && !triggerRecordingStopQueued)
                    {
                        triggerRecordingStopQueued = true;
                        shouldStopRecording = true;
                    }
                }

                // The stop is done outside the lock and on the UI thread, because
                // FinishTriggerRecording changes view-model state and disposes the microphone.
                if (shouldStopRecording)
                {
                    RunTriggerAudioOnUiThread(() =>
                    {
                        // Checked again on the UI thread, because a user stop or another event may
                        // already have finished or replaced this recording.
                        if (ReferenceEquals(sender, triggerMicrophone) && recordingTrigger != null)
                            FinishTriggerRecording(saveRecording: true);
                    });
                }
            }
            catch (Exception exception)
            {
                // A write failure discards the recording and shows RecordError, but only if this
                // microphone's recording is still the active one.
                RunTriggerAudioOnUiThread(() =>
                {
                    if (!ReferenceEquals(sender, triggerMicrophone) || recordingTrigger == null) return;

                    TriggerItem item = recordingTrigger;
                    FinishTriggerRecording(saveRecording: false);
                    ShowTriggerAudioError(item, "RecordError", exception);
                });
            }
        }

        /// <summary>
        /// Raised when the microphone stops by itself. The partial recording is dropped and the
        /// item shows the Interrupted message. FinishTriggerRecording detaches this handler before
        /// calling StopRecording, so a requested stop does not come through here.
        /// </summary>
        private void TriggerMicrophone_OnAudioInputStopped(object sender, EventArgs e)
        {
            RunTriggerAudioOnUiThread(() =>
            {
                if (!ReferenceEquals(sender, triggerMicrophone) || recordingTrigger == null) return;

                TriggerItem item = recordingTrigger;
                FinishTriggerRecording(saveRecording: false);
                item.ErrorMessage = Localize.Value<string>("SpeechCommandView.Audio.Interrupted");
            });
        }

        /// <summary>
        /// Ends any recording in progress. It detaches and disposes the microphone, completes the
        /// WAV, optionally validates and stores the audio on the item, and then resets all
        /// recording state. With no recording active every field is null and it only re-queries the
        /// commands. It is reached from the toggle, the byte cap, errors, trigger removal,
        /// deactivation, save and Dispose.
        /// </summary>
        private void FinishTriggerRecording(bool saveRecording)
        {
            // recordingTrigger is cleared first, so queued UI callbacks and CanExecute checks
            // already see no active recording.
            TriggerItem item = recordingTrigger;
            recordingTrigger = null;
            triggerRecordingStopQueued = false;

            IMicrophone microphone;
            // Swapping the field to null under the lock makes an audio callback waiting on the
            // lock return without writing.
            lock (triggerRecordingLock)
            {
                microphone = triggerMicrophone;
                triggerMicrophone = null;
            }

            if (microphone != null)
            {
                // The handlers are removed before StopRecording, so a requested stop does not run
                // the Interrupted path.
                microphone.OnRawAudioAvailable -= TriggerMicrophone_OnRawAudioAvailable;
                microphone.OnAudioInputStopped -= TriggerMicrophone_OnAudioInputStopped;
                try
                {
                    microphone.StopRecording();
                }
                catch (Exception exception)
                {
                    // A failed stop means nothing is saved and the item shows RecordError. The
                    // finally block still disposes the microphone.
                    saveRecording = false;
                    if (item != null)
                        ShowTriggerAudioError(item, "RecordError", exception);
                }
                finally
                {
                    try
                    {
                        microphone.Dispose();
                    }
                    catch (Exception exception)
                    {
                        logger.LogWarning(exception, "Could not dispose the trigger microphone");
                    }
                }
            }

            try
            {
                lock (triggerRecordingLock)
                {
                    // hasAudio is read before Dispose. Disposing the writer completes the WAV
                    // header in the stream before ToArray copies the bytes.
                    bool hasAudio = triggerRecordingWriter?.Length > 0;
                    triggerRecordingWriter?.Dispose();

                    // Audio is saved only if the item is still in Triggers. A recording with no
                    // data shows EmptyRecording instead of storing anything.
                    if (saveRecording && item != null && Triggers.Contains(item))
                    {
                        if (hasAudio && triggerRecordingStream != null)
                        {
                            // The full WAV is reparsed and validated exactly like an import, so a
                            // recording that fails the format or length checks throws into the
                            // catch below.
                            SetValidatedTriggerAudio(item, triggerRecordingStream.ToArray());
                        }
                        else
                        {
                            item.ErrorMessage = Localize.Value<string>("SpeechCommandView.Audio.EmptyRecording");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                if (item != null)
                    ShowTriggerAudioError(item, "RecordError", exception);
            }
            finally
            {
                // Runs whether saving succeeded or not, so the next recording starts with a null
                // writer and stream, and the item's IsRecording flag is cleared.
                triggerRecordingWriter = null;
                triggerRecordingStream?.Dispose();
                triggerRecordingStream = null;
                if (item != null) item.IsRecording = false;
                RefreshTriggerCommands();
            }
        }

        /// <summary>
        /// Works as a toggle. Invoking it on the item already playing only stops that playback.
        /// Otherwise any playback stops, and this item's stored WAV is parsed, validated and played
        /// through a new WaveOut device.
        /// </summary>
        private void PlayTrigger(object parameter)
        {
            if (!(CanPlayTrigger(parameter) && parameter is TriggerItem item))
            {
                return;
            }

            // Captured before StopTriggerPlayback, because that call clears playingTrigger.
            bool stopIsTogglingSamePlayback = playingTrigger == item;
            StopTriggerPlayback();

            if (stopIsTogglingSamePlayback) return;

            item.ErrorMessage = string.Empty;
            WaveFileReader reader = null;
            TriggerPlaybackSession session = null;

            try
            {
                // A trigger whose value yields no audio returns without playing and without an
                // error.
                if (!AcousticPronunciationTrigger.TryGetAudio(item.Value, out AcousticPronunciationTrigger trigger) || trigger == null)
                {
                    return;
                }

                // If the WAV header cannot be parsed, the stream is disposed here before the
                // exception propagates.
                MemoryStream audioStream = new MemoryStream(trigger.AudioBytes, writable: false);
                try
                {
                    reader = new WaveFileReader(audioStream);
                }
                catch
                {
                    audioStream.Dispose();
                    throw;
                }

                // Stored audio goes through the same checks as import and recording. A failure
                // shows its specific message.
                ValidateTriggerWave(reader);

                WaveOut device = new WaveOut();
                session = new TriggerPlaybackSession(device, reader, item);

                // The handler captures this exact session, so the PlaybackStopped handler can tell
                // a stale session from the current one.
                TriggerPlaybackSession startedSession = session;
                EventHandler<StoppedEventArgs> stoppedHandler =
                    (_, playbackArgs) => TriggerPlaybackDevice_PlaybackStopped(startedSession, playbackArgs);
                session.StoppedHandler = stoppedHandler;
                device.PlaybackStopped += stoppedHandler;
                device.Init(reader);

                // The fields are set only after Init succeeds. If anything earlier throws, the
                // cleanup below deals with the partly built objects.
                triggerPlaybackSession = session;
                playingTrigger = item;
                item.IsPlaying = true;
                device.Play();
            }
            catch (TriggerAudioValidationException exception)
            {
                CleanupFailedTriggerPlayback(session, reader, item);
                ShowTriggerAudioError(item, exception.MessageKey, exception);
            }
            catch (Exception exception)
            {
                CleanupFailedTriggerPlayback(session, reader, item);
                ShowTriggerAudioError(item, "PlayError", exception);
            }
        }

        /// <summary>
        /// Undoes a partly started playback. It clears the fields only if they still point at this
        /// attempt, then disposes the session, or only the reader when the session was never
        /// created.
        /// </summary>
        private void CleanupFailedTriggerPlayback(
            TriggerPlaybackSession session,
            WaveFileReader reader,
            TriggerItem item)
        {
            if (triggerPlaybackSession == session)
                triggerPlaybackSession = null;
            if (playingTrigger == item)
                playingTrigger = null;

            item.IsPlaying = false;
            try
            {
                if (session != null)
                    session.Dispose();
                else
                    reader?.Dispose();
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Could not dispose failed trigger playback");
            }
        }

        /// <summary>
        /// Raised by WaveOut when playback ends, is stopped or fails. The session is disposed in
        /// every case, but shared state is reset and an error shown only when it is still the
        /// current session.
        /// </summary>
        private void TriggerPlaybackDevice_PlaybackStopped(TriggerPlaybackSession session, StoppedEventArgs e)
        {
            RunTriggerAudioOnUiThread(() =>
            {
                bool isCurrentSession = triggerPlaybackSession == session;
                if (isCurrentSession)
                {
                    triggerPlaybackSession = null;
                    if (playingTrigger == session.Item)
                        playingTrigger = null;
                    session.Item.IsPlaying = false;
                }

                try
                {
                    session.Dispose();
                }
                catch (Exception exception)
                {
                    logger.LogWarning(exception, "Could not dispose trigger playback");
                }

                if (isCurrentSession && e.Exception != null)
                {
                    ShowTriggerAudioError(session.Item, "PlayError", e.Exception);
                }
            });
        }

        /// <summary>
        /// Clears the playback fields at once and asks the device to stop. Normal disposal then
        /// happens in the PlaybackStopped handler. The session is disposed here only when Stop
        /// itself throws.
        /// </summary>
        private void StopTriggerPlayback()
        {
            TriggerPlaybackSession session = triggerPlaybackSession;
            triggerPlaybackSession = null;

            // playingTrigger is reset even when no session exists, so IsPlaying never stays set
            // after a stop.
            if (playingTrigger != null)
                playingTrigger.IsPlaying = false;
            playingTrigger = null;

            if (session == null) return;

            try
            {
                session.Device.Stop();
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Could not stop trigger playback cleanly");
                try
                {
                    session.Dispose();
                }
                catch (Exception disposeException)
                {
                    logger.LogWarning(disposeException, "Could not dispose stopped trigger playback");
                }
            }
        }

        /// <summary>
        /// Logs the failure with its key and shows the localized "SpeechCommandView.Audio." + key
        /// text on the trigger row.
        /// </summary>
        private void ShowTriggerAudioError(TriggerItem item, string key, Exception exception)
        {
            logger.LogWarning(exception, "Speech command trigger audio failed: {Operation}", key);
            item.ErrorMessage = Localize.Value<string>("SpeechCommandView.Audio." + key);
        }

        /// <summary>
        /// Shared by import, recording save and playback. The format must be 16 kHz, 16-bit mono,
        /// the data must be non-empty, and the duration at most 10 s; exactly 10 s passes.
        /// </summary>
        private static void ValidateTriggerWave(WaveStream wave)
        {
            ValidateTriggerFormat(wave.WaveFormat.SampleRate, wave.WaveFormat.BitsPerSample, wave.WaveFormat.Channels);

            if (wave.Length == 0)
                throw new TriggerAudioValidationException("EmptyRecording");

            if (wave.TotalTime > TimeSpan.FromSeconds(MaximumTriggerAudioSeconds))
                throw new TriggerAudioValidationException("TooLong");
        }

        /// <summary>
        /// The bytes are stored on the item only after validation succeeds, and the reader used for
        /// the check is disposed. A malformed header throws from the WaveFileReader constructor,
        /// and callers report that as a generic import or record error.
        /// </summary>
        private static void SetValidatedTriggerAudio(TriggerItem item, byte[] wavAudio)
        {
            using (MemoryStream stream = new MemoryStream(wavAudio))
            using (WaveFileReader wave = new WaveFileReader(stream))
            {
                ValidateTriggerWave(wave);
                item.SetAudio(wavAudio);
            }
        }

        /// <summary>
        /// Any difference in rate, bit depth or channel count throws InvalidFormat. No conversion
        /// is attempted.
        /// </summary>
        private static void ValidateTriggerFormat(int sampleRate, int bitsPerSample, int channels)
        {
            if (sampleRate != TriggerAudioSampleRate
                || bitsPerSample != TriggerAudioBitsPerSample
                || channels != TriggerAudioChannels)
            {
                throw new TriggerAudioValidationException("InvalidFormat");
            }
        }

        /// <summary>
        /// Re-queries CanRecordTrigger and CanPlayTrigger so the buttons follow recording and
        /// playback state. The null checks let it run before the commands are assigned.
        /// </summary>
        private void RefreshTriggerCommands()
        {
            RecordTriggerCommand?.InvokeCanExecuteChanged();
            PlayTriggerCommand?.InvokeCanExecuteChanged();
        }

        /// <summary>
        /// Posts the action asynchronously to the WPF dispatcher when called from another thread.
        /// It runs the action inline when already on the dispatcher thread or when there is no
        /// current Application.
        /// </summary>
        private static void RunTriggerAudioOnUiThread(Action action)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
                dispatcher.BeginInvoke(action);
            else
                action();
        }

        /// <summary>
        /// Stops playback and ends any recording. The recording is kept only when requested and the
        /// view model is editable.
        /// </summary>
        public void DeactivateTriggerAudio(bool saveRecording = true)
        {
            StopTriggerPlayback();
            FinishTriggerRecording(saveRecording && !IsReadOnly);
        }

        /// <summary>
        /// Releases the microphone and playback device without saving a recording, then lets the
        /// base class dispose.
        /// </summary>
        public override void Dispose()
        {
            StopTriggerPlayback();
            FinishTriggerRecording(saveRecording: false);
            base.Dispose();
        }

        /// <summary>
        /// Leading segments of Name, each ending in "/". CreatePathName sets them whenever Name
        /// changes.
        /// </summary>
        public List<string> PathNames { get => _PathNames; set => SetField(ref _PathNames, value); }
        public override string DisplayName { get => _DisplayName; set => SetField(ref _DisplayName, value); }
        public override string Name { get => _Name; set => SetField(ref _Name, value); }
        public string Description { get => _Description; set => SetField(ref _Description, value); }
        public bool IsFullWord
        {
            get => _IsFullWord;
            set => SetField(ref _IsFullWord, value);
        }
        public bool IsTriggerIsolated
        {
            get => _IsTriggerIsolated;
            set => SetField(ref _IsTriggerIsolated, value);
        }
        public bool IsEnabled
        {
            get => _IsEnabled;
            set => SetField(ref _IsEnabled, value);
        }
        public bool ShowNotificationWhenTriggered
        {
            get => _ShowNotificationWhenTriggered;
            set => SetField(ref _ShowNotificationWhenTriggered, value);
        }
        public bool IsApplicationSpecific
        {
            get => _IsApplicationSpecific;
            set
            {
            // Switching filtering on with no entries adds one empty entry to fill in. Switching it
            // off keeps the entries, but CreateApplications then returns none.
            if (SetField(ref _IsApplicationSpecific, value) && value && !IsReadOnly && Applications.Count == 0)
                    Applications.Add(CreateApplicationItem());
            }
        }
        public bool IsReadOnly { get => _IsReadOnly; set => SetField(ref _IsReadOnly, value); }
        /// <summary>
        /// Besides notifying, this re-queries all four delayed-play commands and the interrupt
        /// command, because their CanExecute reads this flag.
        /// </summary>
        public bool IsWaitingForDelay
        {
            get => _IsWaitingForDelay;
            set
            {
                SetField(ref _IsWaitingForDelay, value);
                PlaySpeechCommandAfter3SecondsCommand.InvokeCanExecuteChanged();
                PlaySpeechCommandAfter5SecondsCommand.InvokeCanExecuteChanged();
                PlaySpeechCommandAfter10SecondsCommand.InvokeCanExecuteChanged();
                PlaySpeechCommandAfter30SecondsCommand.InvokeCanExecuteChanged();
                InterruptPlaySpeechCommandCommand.InvokeCanExecuteChanged();
                OnPropertyChanged(nameof(CanStartNewPlaySpeechCommand));
            }
        }
        /// <summary>
        /// Re-queries the delayed-play commands. The interrupt command does not depend on this
        /// flag.
        /// </summary>
        public bool IsPlayingSpeechCommand
        {
            get => _IsPlayingSpeechCommand;
            set
            {
                SetField(ref _IsPlayingSpeechCommand, value);
                PlaySpeechCommandAfter3SecondsCommand.InvokeCanExecuteChanged();
                PlaySpeechCommandAfter5SecondsCommand.InvokeCanExecuteChanged();
                PlaySpeechCommandAfter10SecondsCommand.InvokeCanExecuteChanged();
                PlaySpeechCommandAfter30SecondsCommand.InvokeCanExecuteChanged();
                OnPropertyChanged(nameof(CanStartNewPlaySpeechCommand));
            }
        }
        /// <summary>
        /// Derived value. Its change notification is raised by hand in the two setters above.
        /// </summary>
        public bool CanStartNewPlaySpeechCommand => !IsPlayingSpeechCommand && !IsWaitingForDelay;
        public double PlaySpeechCommandWaitingProgress
        {
            get => _PlaySpeechCommandWaitingProgress;
            set => SetField(ref _PlaySpeechCommandWaitingProgress, value);
        }
        public double PlaySpeechCommandWaitingTimeLeft
        {
            get => _PlaySpeechCommandWaitingTimeLeft;
            set => SetField(ref _PlaySpeechCommandWaitingTimeLeft, value);
        }

        public string SpeechCommandErrorMessage
        {
            get => _SpeechCommandErrorMessage;
            set => SetField(ref _SpeechCommandErrorMessage, value);
        }
        public bool SpeechCommandContainsError
        {
            get => _SpeechCommandContainsError;
            set => SetField(ref _SpeechCommandContainsError, value);
        }
        /// <summary>
        /// Recomputed by UpdateContainsChanges after every other property change and every
        /// collection or item change. The PropertyChanged handler skips this name, so setting it
        /// does not loop.
        /// </summary>
        public bool ContainsChanges { get => _ContainsChanges; set => SetField(ref _ContainsChanges, value); }

        public RelayCommand AddTextActionCommand { get; }
        public RelayCommand AddKeyPressActionCommand { get; }
        public RelayCommand AddShortcutActionCommand { get; }
        public RelayCommand AddMousePressActionCommand { get; }
        public RelayCommand AddKeyMouseScrollActionCommand { get; }
        public RelayCommand AddMoveMouseActionCommand { get; }
        public RelayCommand AddWaitActionCommand { get; }
        public RelayCommand AddRunActionCommand { get; }
        public RelayCommand AddExecuteActionCommand { get; }
        public ICommand RemoveItemCommand { get; }
        public ICommand RemoveTriggerCommand { get; }
        public ICommand AddTriggerCommand { get; }
        public ICommand AddApplicationCommand { get; }
        public ICommand RemoveApplicationCommand { get; }
        public ICommand IdentifyApplicationCommand { get; }
        public RelayCommand PlaySpeechCommandAfter3SecondsCommand { get; }
        public RelayCommand PlaySpeechCommandAfter5SecondsCommand { get; }
        public RelayCommand PlaySpeechCommandAfter10SecondsCommand { get; }
        public RelayCommand PlaySpeechCommandAfter30SecondsCommand { get; }
        public RelayCommand InterruptPlaySpeechCommandCommand { get; }

        /// <summary>
        /// Each action view model is wrapped in a DragableItem whose NumberInList is kept at its
        /// 1-based position.
        /// </summary>
        public ObservableCollection<DragableItem<ViewModelBase>> Actions { get; } = [];
        public ObservableCollection<TriggerItem> Triggers { get; } = [];
        public ObservableCollection<ApplicationFilterItem> Applications { get; } = [];

        /// <summary>
        /// The command being edited. It is only read here, to seed the editor and to detect
        /// changes.
        /// </summary>
        private SpeechCommand originalSpeechCommand;
        private readonly ITextTransferService textTransferService;
        private readonly ILogger<SpeechCommandViewModel> logger;


        private List<string> _PathNames = [];
        private string _DisplayName = "";
        private string _Name = "";
        private string _Description = "";
        private bool _IsFullWord;
        private bool _IsTriggerIsolated;
        private bool _IsEnabled;
        private bool _ShowNotificationWhenTriggered;

        private bool _IsApplicationSpecific;
        private bool _IsReadOnly;
        private bool _IsWaitingForDelay;
        private bool _IsPlayingSpeechCommand;
        private double _PlaySpeechCommandWaitingProgress;
        private double _PlaySpeechCommandWaitingTimeLeft;
        private string _SpeechCommandErrorMessage = "";
        private bool _SpeechCommandContainsError;

        private bool _ContainsChanges;

        /// <summary>
        /// Replaced with a new source for each delayed play. Cancelling it ends the countdown
        /// without running the actions.
        /// </summary>
        private CancellationTokenSource playSpeechCommandWaitTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Non-null only while an identification runs. Cancelling it ends the wait in
        /// IdentifyApplication.
        /// </summary>
        private CancellationTokenSource identifyApplicationTokenSource;
        /// <summary>
        /// Copies the original into editable state in a fixed order. Application filters, triggers
        /// and actions are loaded, then the commands and the path name are set. PropertyChanged is
        /// hooked last, so the property assignments here do not run change detection.
        /// </summary>
        public SpeechCommandViewModel(SpeechCommand originalSpeechCommand, bool isReadOnly,
            ITextTransferService textTransferService, ActiveSpeechCommands activeSpeechCommands, ILogger<SpeechCommandViewModel> logger,
            Func<IMicrophone> createMicrophone = null)
        {
            this.originalSpeechCommand = originalSpeechCommand;
            this.textTransferService = textTransferService;
            this.logger = logger;
            // Without an injected factory, each recording opens a Microphone with the default
            // settings.
            this.createMicrophone = createMicrophone ?? (() => new Microphone(Constants.DefaultMicrophoneSettings));
            IsReadOnly = isReadOnly;
            Name = originalSpeechCommand.Name;
            Description = originalSpeechCommand.Description;
            IsEnabled = originalSpeechCommand.IsEnabled;
            IsFullWord = originalSpeechCommand.IsFullWord;
            ShowNotificationWhenTriggered = originalSpeechCommand.ShowNotificationWhenTriggered;
            IsTriggerIsolated = originalSpeechCommand.IsTriggerIsolated;

            foreach (string application in originalSpeechCommand.TriggerOnlyInApplications)
            {
                Applications.Add(CreateApplicationItem(application));
            }

            // Set after the filters are loaded, so the setter adds an empty entry only when the
            // original had no filters.
            IsApplicationSpecific = originalSpeechCommand.HasTriggerOnlyInApplicationsFilter();

            foreach (string trigger in originalSpeechCommand.Triggers)
            {
                Triggers.Add(CreateTriggerItem(trigger));
            }

            // create view items
            Actions.CollectionChanged += Actions_CollectionChanged;
            // Triggers and Applications share one handler that recomputes ContainsChanges. The
            // Actions handler is attached before the loop below, so each loaded action is numbered
            // and gets Action_PropertyChanged.
            Triggers.CollectionChanged += Triggers_CollectionChanged;
            Applications.CollectionChanged += Triggers_CollectionChanged;
            // Each stored action is wrapped in its matching view model, built from CreateCopy(). A
            // type not listed here is left out of Actions, and the count check in
            // CheckContainsChanges then reports a change.
            foreach (BaseAction baseAction in originalSpeechCommand.Actions)
            {
                if (baseAction is ActionWait actionWait)
                {
                    Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionWaitViewModel(actionWait.CreateCopy())));
                }
                else if (baseAction is ActionText actionText)
                {
                    Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionTextViewModel(actionText.CreateCopy())));
                }
                else if (baseAction is ActionShortcut actionShortcut)
                {
                    Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionShortcutViewModel(actionShortcut.CreateCopy())));
                }
                else if (baseAction is ActionRun actionRun)
                {
                    Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionRunViewModel(actionRun.CreateCopy())));
                }
                else if (baseAction is ActionMouseScroll actionMouseScroll)
                {
                    Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionMouseScrollViewModel(actionMouseScroll.CreateCopy())));
                }
                else if (baseAction is ActionMousepress actionMousepress)
                {
                    Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionMousepressViewModel(actionMousepress.CreateCopy())));
                }
                else if (baseAction is ActionMouseMove actionMouseMove)
                {
                    Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionMouseMoveViewModel(actionMouseMove.CreateCopy())));
                }
                else if (baseAction is ActionKeypress actionKeypress)
                {
                    Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionKeypressViewModel(actionKeypress.CreateCopy())));
                }
                else if (baseAction is ActionExecuteCommand actionExecuteCommand)
                {
                    Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionExecuteCommandViewModel(actionExecuteCommand.CreateCopy(), activeSpeechCommands)));
                }
            }

            // create commands
            AddTextActionCommand = new RelayCommand(_ =>
            {
                Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionTextViewModel(new ActionText())));
            });
            AddKeyPressActionCommand = new RelayCommand(_ =>
            {
                Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionKeypressViewModel(new ActionKeypress())));
            });
            AddShortcutActionCommand = new RelayCommand(_ =>
            {
                Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionShortcutViewModel(new ActionShortcut())));
            });

            AddMousePressActionCommand = new RelayCommand(_ =>
            {
                Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionMousepressViewModel(new ActionMousepress())));
            });
            AddKeyMouseScrollActionCommand = new RelayCommand(_ =>
            {
                Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionMouseScrollViewModel(new ActionMouseScroll() { Clicks = -1 })));
            });

            AddMoveMouseActionCommand = new RelayCommand(_ =>
            {
                Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionMouseMoveViewModel(new ActionMouseMove())));
            });
            AddWaitActionCommand = new RelayCommand(_ =>
            {
                Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionWaitViewModel(new ActionWait())));
            });
            AddRunActionCommand = new RelayCommand(_ =>
            {
                Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionRunViewModel(new ActionRun())));
            });
            AddExecuteActionCommand = new RelayCommand(_ =>
            {
                Actions.Add(new DragableItem<ViewModelBase>(new SpeechCommandActionExecuteCommandViewModel(new ActionExecuteCommand(), activeSpeechCommands)));
            });

            RemoveItemCommand = new RelayCommand(RemoveItem);
            // Trigger and application commands are disabled in read-only mode, and their handlers
            // check IsReadOnly again.
            RemoveTriggerCommand = new RelayCommand(RemoveTrigger, _ => !IsReadOnly);
            AddTriggerCommand = new RelayCommand(AddTrigger, _ => !IsReadOnly);
            AddApplicationCommand = new RelayCommand(_ =>
            {
                if (!IsReadOnly)
                    Applications.Add(CreateApplicationItem());
            }, _ => !IsReadOnly);
            RemoveApplicationCommand = new RelayCommand(RemoveApplication, _ => !IsReadOnly);
            IdentifyApplicationCommand = new RelayCommand(IdentifyApplication, _ => !IsReadOnly);
            AddAudioTriggerCommand = new RelayCommand(AddAudioTrigger, _ => !IsReadOnly);
            ImportAudioTriggerCommand = new RelayCommand(ImportAudioTrigger, _ => !IsReadOnly);
            // Record and play decide per item. RefreshTriggerCommands re-queries them whenever
            // recording, playback or a trigger value changes.
            RecordTriggerCommand = new RelayCommand(RecordTrigger, CanRecordTrigger);
            PlayTriggerCommand = new RelayCommand(PlayTrigger, CanPlayTrigger);
            // The four delayed-play commands share one CanExecute, which is re-queried by the
            // IsWaitingForDelay and IsPlayingSpeechCommand setters.
            PlaySpeechCommandAfter3SecondsCommand = 
                new RelayCommand(_ => PlaySpeechCommandAfterXSeconds(TimeSpan.FromSeconds(3)), (_) => IsWaitingForDelay == false && IsPlayingSpeechCommand == false);
            PlaySpeechCommandAfter5SecondsCommand = 
                new RelayCommand(_ => PlaySpeechCommandAfterXSeconds(TimeSpan.FromSeconds(5)), (_) => IsWaitingForDelay == false && IsPlayingSpeechCommand == false);
            PlaySpeechCommandAfter10SecondsCommand = 
                new RelayCommand(_ => PlaySpeechCommandAfterXSeconds(TimeSpan.FromSeconds(10)), (_) => IsWaitingForDelay == false && IsPlayingSpeechCommand == false);
            PlaySpeechCommandAfter30SecondsCommand = 
                new RelayCommand(_ => PlaySpeechCommandAfterXSeconds(TimeSpan.FromSeconds(30)), (_) => IsWaitingForDelay == false && IsPlayingSpeechCommand == false);
            InterruptPlaySpeechCommandCommand = new RelayCommand(_ => InterruptPlaySpeechCommand(), (_) => IsWaitingForDelay == true);
            UpdateActionNumbers();

            (DisplayName, PathNames, Depth) = CreatePathName(Name);
            PropertyChanged += SpeechCommandViewModel_PropertyChanged;
        }

        /// <summary>
        /// Also handles Applications.CollectionChanged.
        /// </summary>
        private void Triggers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateContainsChanges();
        }

        /// <summary>
        /// A Name change re-derives DisplayName, PathNames and Depth. Those assignments raise
        /// PropertyChanged again and rerun change detection. Every property except ContainsChanges
        /// recomputes it.
        /// </summary>
        private void SpeechCommandViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Name))
            {
                (DisplayName, PathNames, Depth) = CreatePathName(Name);
            }
            if (e.PropertyName != nameof(ContainsChanges))
                UpdateContainsChanges();
        }

        /// <summary>
        /// Renumbers the actions and hooks change handlers on added items. It unhooks removed ones,
        /// so a removed action no longer triggers change detection, and then rechecks for changes.
        /// </summary>
        private void Actions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateActionNumbers();

            if (e.NewItems != null)
            {
                foreach (var newItem in e.NewItems)
                {
                    if (newItem is INotifyPropertyChanged observableObject)
                    {
                        observableObject.PropertyChanged += Action_PropertyChanged;
                    }
                }
            }

            if (e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems)
                {
                    if (oldItem is INotifyPropertyChanged observableObject)
                    {
                        observableObject.PropertyChanged -= Action_PropertyChanged;
                    }
                }
            }

            UpdateContainsChanges();
        }

        /// <summary>
        /// An empty or whitespace filter matches every command. Otherwise it returns true on the
        /// first of name, any trigger value or description whose lowercased form contains text.
        /// </summary>
        public bool MatchesTextFilter(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return true;
            
            if (Name.ToLower().Contains(text))
                return true;

            foreach (TriggerItem trigger in Triggers)
            {
                if (trigger.Value.ToLower().Contains(text))
                    return true;
            }

            if (Description.ToLower().Contains(text))
                return true;

            return false;
        }

        private void Action_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateContainsChanges();
        }

        /// <summary>
        /// Called from every property, collection and item change handler.
        /// </summary>
        public void UpdateContainsChanges()
        {
            ContainsChanges = CheckContainsChanges();
        }



        /// <summary>
        /// Cheap field comparisons come first, then trigger values in order, then action by action
        /// on the list rebuilt from the view. Application filters are compared as trimmed,
        /// non-empty entries, and none count while IsApplicationSpecific is off.
        /// </summary>
        private bool CheckContainsChanges()
        {
            if (originalSpeechCommand.Name != Name
                || originalSpeechCommand.IsEnabled != IsEnabled
                || originalSpeechCommand.IsFullWord != IsFullWord
                || originalSpeechCommand.ShowNotificationWhenTriggered != ShowNotificationWhenTriggered
                || originalSpeechCommand.IsTriggerIsolated != IsTriggerIsolated
                || !originalSpeechCommand.TriggerOnlyInApplications.Select(x => x.Trim()).Where(x => x.Length > 0).SequenceEqual(CreateApplications())
                || originalSpeechCommand.Description != Description
                || originalSpeechCommand.Triggers.Count != Triggers.Count
                || originalSpeechCommand.Actions.Count != Actions.Count)
            {
                return true;
            }

            // The counts are equal at this point, so index i is valid in both lists. Reordering
            // triggers counts as a change.
            for (int i = 0; i < originalSpeechCommand.Triggers.Count; i++)
            {
                if (originalSpeechCommand.Triggers[i] != Triggers[i].Value)
                {
                    return true;
                }
            }

            // GetActions may yield several or no BaseActions per view item, so the flattened count
            // is checked again.
            List<BaseAction> viewActions = CreateActions();
            if (originalSpeechCommand.Actions.Count != viewActions.Count)
            {
                return true;
            }

            for (int i = 0; i < originalSpeechCommand.Actions.Count; i++)
            {
                
                if (!viewActions[i].Equals(originalSpeechCommand.Actions[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Example: "Apps/Browser/Open tab" gives DisplayName "Open tab", PathNames ["Apps/",
        /// "Browser/"] and depth 2. A name without "/" gives itself, an empty list and depth 0.
        /// </summary>
        private static (string DisplayName, List<string> PathNames, int depth) CreatePathName(string name)
        {
            List<string> pathNames = name.Split("/").ToList();
            string displayName = "";
            if (pathNames.Count > 0)
            {
                displayName = pathNames.Last();
                pathNames.RemoveAt(pathNames.Count - 1);
            }
            for (int i = 0; i < pathNames.Count; i++)
                pathNames[i] += "/";
            int depth = pathNames.Count;
            return (displayName, pathNames, depth);
        }

        /// <summary>
        /// Acts only while a countdown runs. The PlaySpeechCommand loop sees the cancellation on
        /// its next 20 ms tick and returns without running the actions.
        /// </summary>
        private void InterruptPlaySpeechCommand()
        {
            if (IsWaitingForDelay == false)
            {
                return;
            }
            
            logger.LogInformation("User interrupted the SpeechCommand from playing");
            playSpeechCommandWaitTokenSource.Cancel();
            IsWaitingForDelay = false;
        }

        /// <summary>
        /// Called while waiting, it cancels instead. Otherwise it creates a fresh token source and
        /// runs the countdown and playback on a thread-pool task, whose finally clears
        /// IsWaitingForDelay however it ends.
        /// </summary>
        private void PlaySpeechCommandAfterXSeconds(TimeSpan delayTime)
        {
            if (IsWaitingForDelay)
            {
                playSpeechCommandWaitTokenSource.Cancel();
                IsWaitingForDelay = false;
                return;
            }

            playSpeechCommandWaitTokenSource = new CancellationTokenSource();
            IsWaitingForDelay = true;
            _ = Task.Run(async () =>
            {
                try
                {
                    await PlaySpeechCommand(delayTime, playSpeechCommandWaitTokenSource.Token);
                }
                finally
                {
                    IsWaitingForDelay = false;
                }
            });
        }

        /// <summary>
        /// Polls every 20 ms and updates the progress percentage and the seconds remaining. After
        /// the delay it rebuilds the actions from the view and hands them to textTransferService.
        /// Success clears SpeechCommandContainsError; failure sets it and stores the message.
        /// </summary>
        private async Task PlaySpeechCommand(TimeSpan delayTime, CancellationToken cancellationToken)
        {
            logger.LogInformation("User started to play SpeechCommand with delay {delayTime}", delayTime);
            Stopwatch stopwatch = Stopwatch.StartNew();
            PlaySpeechCommandWaitingProgress = 0;
            PlaySpeechCommandWaitingTimeLeft = 0;
            // Example: a 5 s delay after 1.25 s elapsed gives progress 25 and 3.75 s left.
            while(stopwatch.Elapsed < delayTime)
            {
                await Task.Delay(20);

                if (cancellationToken.IsCancellationRequested)
                {
                    PlaySpeechCommandWaitingProgress = 0;
                    PlaySpeechCommandWaitingTimeLeft = 0;
                    IsWaitingForDelay = false;
                    return;
                }

                PlaySpeechCommandWaitingProgress = stopwatch.Elapsed.TotalMilliseconds / delayTime.TotalMilliseconds * 100;
                PlaySpeechCommandWaitingTimeLeft = delayTime.TotalSeconds - stopwatch.Elapsed.TotalSeconds;
            }

            PlaySpeechCommandWaitingProgress = 0;
            PlaySpeechCommandWaitingTimeLeft = 0;
            IsWaitingForDelay = false;

            // A cancel that arrives after the last tick still prevents the actions from running.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            IsPlayingSpeechCommand = true;
            // Plays the current, unsaved edits rather than the original command.
            List<BaseAction> actions = CreateActions();
            try
            {
                logger.LogInformation("Starts playing SpeechCommand");
                textTransferService.Transfer(actions);
                SpeechCommandContainsError = false;
                logger.LogInformation("SpeechCommand playback completed");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Playing the SpeechCommand failed");
                SpeechCommandContainsError = true;
                SpeechCommandErrorMessage = ex.Message;

                // add inner message, including the stacktrace
                const int maxDepth = 100;
                // maxDepth limits the walk down the inner-exception chain to at most 101 steps.
                Exception innerException = ex.InnerException;
                for (int i = 0; innerException != null && i <= maxDepth; innerException = innerException.InnerException)
                {
                    i++;
                    SpeechCommandErrorMessage += Environment.NewLine;
                    SpeechCommandErrorMessage += ex.InnerException?.ToString();
                }
            }
            IsPlayingSpeechCommand = false;
        }

        /// <summary>
        /// Flattens each action view model's GetActions into one list in display order. Wrappers
        /// around any other view-model type add nothing.
        /// </summary>
        private List<BaseAction> CreateActions()
        {
            List<BaseAction> baseActions = [];

            // create new
            foreach (DragableItem<ViewModelBase> actionItem in Actions)
            {
                if (actionItem.Value is SpeechCommandActionWaitViewModel actionWait)
                {
                    baseActions.AddRange(actionWait.GetActions());
                }
                else if (actionItem.Value is SpeechCommandActionTextViewModel actionText)
                {
                    baseActions.AddRange(actionText.GetActions());
                }
                else if (actionItem.Value is SpeechCommandActionShortcutViewModel actionShortcut)
                {
                    baseActions.AddRange(actionShortcut.GetActions());
                }
                else if (actionItem.Value is SpeechCommandActionRunViewModel actionRun)
                {
                    baseActions.AddRange(actionRun.GetActions());
                }
                else if (actionItem.Value is SpeechCommandActionMouseScrollViewModel actionMouseScroll)
                {
                    baseActions.AddRange(actionMouseScroll.GetActions());
                }
                else if (actionItem.Value is SpeechCommandActionMousepressViewModel actionMousepress)
                {
                    baseActions.AddRange(actionMousepress.GetActions());
                }
                else if (actionItem.Value is SpeechCommandActionMouseMoveViewModel actionMouseMove)
                {
                    baseActions.AddRange(actionMouseMove.GetActions());
                }
                else if (actionItem.Value is SpeechCommandActionKeypressViewModel actionKeypress)
                {
                    baseActions.AddRange(actionKeypress.GetActions());
                }
                else if (actionItem.Value is SpeechCommandActionExecuteCommandViewModel actionExecuteCommand)
                {
                    baseActions.AddRange(actionExecuteCommand.GetActions());
                }
            }

            return baseActions;
        }

        /// <summary>
        /// Any recording in progress is ended first and kept only when editable, so it is part of
        /// the saved triggers. Triggers and filters are trimmed and blank entries dropped, and
        /// filters are empty while IsApplicationSpecific is off.
        /// </summary>
        public SpeechCommand CreateSpeechCommand()
        {
            FinishTriggerRecording(!IsReadOnly);
            return new SpeechCommand()
            {
                Name = Name,
                Description = Description,
                IsEnabled = IsEnabled,
                IsFullWord = IsFullWord,
                ShowNotificationWhenTriggered = ShowNotificationWhenTriggered,
                Triggers = Triggers.Select(x => x.Value.Trim()).Where(x => !string.IsNullOrWhiteSpace(x)).ToList(),
                IsTriggerIsolated = IsTriggerIsolated,
                TriggerOnlyInApplications = CreateApplications(),
                Actions = CreateActions()
            };
        }

        private List<string> CreateApplications()
        {
            if (!IsApplicationSpecific)
            {
                return [];
            }

            return Applications.Select(x => x.Value.Trim()).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
        }

        /// <summary>
        /// Each entry gets a handler so that edits to it update ContainsChanges. RemoveApplication
        /// unhooks it again.
        /// </summary>
        private ApplicationFilterItem CreateApplicationItem(string application = null)
        {
            ApplicationFilterItem item = new ApplicationFilterItem();
            if (application != null)
                item.Value = application;
            item.PropertyChanged += ApplicationItem_PropertyChanged;
            return item;
        }

        private void ApplicationItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateContainsChanges();
        }

        /// <summary>
        /// Removing an entry that is being identified cancels the running identification.
        /// IdentifyApplication then skips writing into it, because it is no longer in Applications.
        /// </summary>
        private void RemoveApplication(object parameter)
        {
            if (IsReadOnly)
                return;

            if (parameter is ApplicationFilterItem item && Applications.Contains(item))
            {
                if (item.IsIdentifying)
                    identifyApplicationTokenSource?.Cancel();

                item.PropertyChanged -= ApplicationItem_PropertyChanged;
                Applications.Remove(item);
            }
        }

        /// <summary>
        /// async void handler. Invoking it again on the item being identified only cancels.
        /// Otherwise any other identification is cancelled, and this one waits up to 30 s for
        /// another application to gain focus, writes its suggested filter into the item, and brings
        /// the earlier window back to front. Every exception is caught and logged, since nothing
        /// awaits this method.
        /// </summary>
        private async void IdentifyApplication(object parameter)
        {
            if (IsReadOnly || parameter is not ApplicationFilterItem item)
                return;

            bool wasIdentifying = item.IsIdentifying;
            identifyApplicationTokenSource?.Cancel();
            if (wasIdentifying)
                return;

            CancellationTokenSource tokenSource = new CancellationTokenSource();
            identifyApplicationTokenSource = tokenSource;
            // Captured before the wait, so the window in front when the command ran can be
            // restored afterwards.
            nint sunWindow = WindowUtility.GetForegroundWindow();
            item.IsIdentifying = true;

            try
            {
                logger.LogInformation("Waiting for the user to click inside the application to identify");
                var applicationWindow = await ApplicationIdentifier.WaitForApplicationInFocusAsync(
                    IdentifyApplicationTimeout, tokenSource.Token);
                // A null result means the timeout passed without another application coming into
                // focus. The item keeps its value.
                if (applicationWindow == null)
                {
                    logger.LogInformation("No application was identified before the timeout");
                    return;
                }

                string suggestion = applicationWindow.GetSuggestedFilter();
                logger.LogInformation("Identified application {@application}, uses '{filter}'", applicationWindow, suggestion);

                // The item may have been removed during the wait.
                if (Applications.Contains(item))
                    item.Value = suggestion;

                WindowUtility.BringToFront(sunWindow);
            }
            catch (OperationCanceledException)
            {
                logger.LogInformation("Identifying an application was cancelled");
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed to identify the application");
            }
            finally
            {
                item.IsIdentifying = false;
                // Clears the field only if a newer identification has not replaced it.
                if (ReferenceEquals(identifyApplicationTokenSource, tokenSource))
                    identifyApplicationTokenSource = null;
                tokenSource.Dispose();
            }
        }

        /// <summary>
        /// Numbers are 1-based: three actions become 1, 2 and 3.
        /// </summary>
        private void UpdateActionNumbers()
        {
            int counter = 0;
            foreach (DragableItem<ViewModelBase> action in Actions)
            {
                counter++;
                action.NumberInList = counter;
            }
        }

        /// <summary>
        /// Removal fires Actions_CollectionChanged, which unhooks the item, renumbers the rest and
        /// rechecks for changes.
        /// </summary>
        private void RemoveItem(object parameter)
        {
            if (parameter is DragableItem<ViewModelBase> item && Actions.Contains(item))
            {
                Actions.Remove(item);
            }
        }

        private void AddTrigger(object parameter)
        {
            if (IsReadOnly)
                return;
            Triggers.Add(CreateTriggerItem());
        }

        /// <summary>
        /// Value is set before the change handler is attached, so loading existing triggers does
        /// not run change detection for each item.
        /// </summary>
        private TriggerItem CreateTriggerItem(string trigger = null, bool isAudioDraft = false)
        {
            TriggerItem item = new TriggerItem(isAudioDraft);
            if (trigger != null)
                item.Value = trigger;
            item.PropertyChanged += TriggerItem_PropertyChanged;
            return item;
        }

        /// <summary>
        /// Only Value changes recompute ContainsChanges and re-query the record and play commands.
        /// </summary>
        private void TriggerItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TriggerItem.Value))
            {
                UpdateContainsChanges();
                RefreshTriggerCommands();
            }
        }

        /// <summary>
        /// Ends this item's recording without saving, or stops its playback, before it leaves the
        /// list. It then unhooks and removes the item, and the removal fires the collection handler
        /// that rechecks for changes.
        /// </summary>
        private void RemoveTrigger(object parameter)
        {
            if (IsReadOnly)
                return;

            if (parameter is TriggerItem item && Triggers.Contains(item))
            {
                if (recordingTrigger == item)
                    FinishTriggerRecording(saveRecording: false);
                if (playingTrigger == item)
                    StopTriggerPlayback();

                item.PropertyChanged -= TriggerItem_PropertyChanged;
                Triggers.Remove(item);
            }
        }
    }
}
