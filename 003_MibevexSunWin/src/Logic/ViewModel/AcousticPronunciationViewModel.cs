/*
 * Manages personal speech commands whose trigger is a short recorded pronunciation: it lists them,
 * records new ones from the selected microphone, and plays, renames and deletes them. A recording
 * begins in StartRecording, which subscribes to the microphone. Microphone_OnRawAudioAvailable
 * appends PCM bytes to an in-memory WAV writer under recordingWriterLock. FinishRecording, reached
 * from the stop command, the size limit, a stopped device, Deactivate or Dispose, tears the
 * microphone down and hands the finished WAV to a save method. Saves go through
 * SaveCollectionAsync, which edits a copy of one collection's command list, stores it and reloads
 * commands, while IsRecording and IsSaving feed the commands' CanExecute checks.
 */
namespace Mibevex.SunWin.Logic.ViewModel;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Mibevex.AudioIn;
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using NAudio.Wave;

public sealed class AcousticPronunciationViewModel : ViewModelBase
{
    /// <summary>
    /// Recordings and played files must match this exact format: 16 kHz, 16-bit, mono PCM.
    /// </summary>
    private const int AudioSampleRate = 16000;
    private const int AudioBitsPerSample = 16;
    private const int AudioChannels = 1;
    private const int MaximumAudioSeconds = 10;
    /// <summary>
    /// Byte cap on the recorded data: 16000 samples/s × 2 bytes × 1 channel × 10 s = 320000 bytes.
    /// </summary>
    private const long MaximumAudioBytes = AudioSampleRate * (AudioBitsPerSample / 8) * AudioChannels * MaximumAudioSeconds;

    private readonly UserInformation userInformation;
    private readonly ValidateMicrophone validateMicrophone;
    private readonly ActiveSpeechCommands activeSpeechCommands;
    private readonly SpeechCommandsService speechCommandsService;
    private readonly ILogger<AcousticPronunciationViewModel> logger;
    /// <summary>
    /// Guards recordingWriter, recordingStream and recordingStopQueued between the microphone's
    /// audio callback and FinishRecording.
    /// </summary>
    private readonly object recordingWriterLock = new();

    private IMicrophone? microphone;
    private MemoryStream? recordingStream;
    private WaveFileWriter? recordingWriter;
    /// <summary>
    /// Item whose audio is being re-recorded; null while a new command is being recorded, which is
    /// what IsRecordingNew tests.
    /// </summary>
    private AcousticPronunciationItemViewModel? recordingItem;
    /// <summary>
    /// Id and trimmed text captured when a new recording starts, so later edits to NewText do not
    /// change what gets saved.
    /// </summary>
    private Guid recordingAudioId;
    private string recordingText = string.Empty;
    private string newText = string.Empty;
    /// <summary>
    /// Set once the size limit is reached, so the audio callback queues only one FinishRecording
    /// per recording.
    /// </summary>
    private bool recordingStopQueued;
    private PlaybackSession? playbackSession;
    private AcousticPronunciationItemViewModel? currentPlaybackItem;
    private bool isDisposing;
    private bool isRecording;
    private bool isSaving;
    private string statusMessage = string.Empty;

    public ObservableCollection<AcousticPronunciationItemViewModel> Items { get; } = new();

    public string NewText
    {
        get => newText;
        set
        {
            if (SetField(ref newText, value))
            {
                StartRecordingCommand.InvokeCanExecuteChanged();
            }
        }
    }

    public bool IsRecording
    {
        get => isRecording;
        private set
        {
            if (!SetField(ref isRecording, value))
            {
                return;
            }

            // Both the derived property and every command's enabled state depend on this flag.
            OnPropertyChanged(nameof(IsRecordingNew));
            RefreshCommands();
        }
    }

    /// <summary>
    /// True only while recording a brand-new command; the stop command is enabled only in this
    /// state, not while an existing item is being re-recorded.
    /// </summary>
    public bool IsRecordingNew => IsRecording && recordingItem is null;

    public bool IsSaving
    {
        get => isSaving;
        private set
        {
            if (SetField(ref isSaving, value))
            {
                RefreshCommands();
            }
        }
    }

    public string StatusMessage
    {
        get => statusMessage;
        private set => SetField(ref statusMessage, value);
    }

    public string SelectedMicrophoneName => userInformation.SelectedMicrophone?.FriendlyName ?? "No microphone selected";

    public bool HasItems => Items.Count > 0;

    public RelayCommand RefreshCommand { get; }

    public RelayCommand StartRecordingCommand { get; }

    public RelayCommand StopRecordingCommand { get; }

    public RelayCommand PlayPauseCommand { get; }

    public RelayCommand SaveTextCommand { get; }

    public RelayCommand DeleteCommand { get; }

    /// <summary>
    /// Supplied by the view; DeleteAsync deletes nothing unless this is set and returns true.
    /// </summary>
    public Func<AcousticPronunciationItemViewModel, Task<bool>>? ConfirmDeleteAsync { get; set; }

    public AcousticPronunciationViewModel(
        UserInformation userInformation,
        ValidateMicrophone validateMicrophone,
        ActiveSpeechCommands activeSpeechCommands,
        SpeechCommandsService speechCommandsService,
        ILogger<AcousticPronunciationViewModel> logger)
    {
        this.userInformation = userInformation;
        this.validateMicrophone = validateMicrophone;
        this.activeSpeechCommands = activeSpeechCommands;
        this.speechCommandsService = speechCommandsService;
        this.logger = logger;

        RefreshCommand = new RelayCommand(_ => Refresh(), _ => !IsRecording && !IsSaving);
        StartRecordingCommand = new RelayCommand(_ => StartNewRecording(), _ => CanStartNewRecording());
        StopRecordingCommand = new RelayCommand(_ => FinishRecording(saveRecording: true), _ => IsRecordingNew);
        PlayPauseCommand = new RelayCommand(PlayPause, item => !IsRecording && !IsSaving && item is AcousticPronunciationItemViewModel);
        // The item parameter arrives as object; anything that is not an item becomes null, which
        // CanEdit and CanSaveText reject.
        SaveTextCommand = new RelayCommand(async item => await SaveTextAsync(item as AcousticPronunciationItemViewModel),
            item => CanSaveText(item as AcousticPronunciationItemViewModel));
        DeleteCommand = new RelayCommand(async item => await DeleteAsync(item as AcousticPronunciationItemViewModel),
            item => CanEdit(item as AcousticPronunciationItemViewModel));

        this.userInformation.PropertyChanged += UserInformation_PropertyChanged;
        this.activeSpeechCommands.SpeechCommandsChanged += ActiveSpeechCommands_SpeechCommandsChanged;
        Refresh();
    }

    public void Activate()
    {
        // Refresh clears Items and stops playback, so it is skipped while a recording or save is
        // in progress.
        if (!IsRecording && !IsSaving)
        {
            Refresh();
        }
    }

    public void Deactivate()
    {
        // Leaving the view stops playback and keeps, rather than discards, an unfinished
        // recording.
        StopPlayback();

        if (IsRecording)
        {
            FinishRecording(saveRecording: true);
        }
    }

    private void UserInformation_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(UserInformation.SelectedMicrophone))
        {
            return;
        }

        OnPropertyChanged(nameof(SelectedMicrophoneName));
        StartRecordingCommand.InvokeCanExecuteChanged();
    }

    private void ActiveSpeechCommands_SpeechCommandsChanged(object? sender, EventArgs e)
    {
        // The event is treated as possibly arriving off the UI thread; Items is rebuilt only
        // there, and not during a recording, so the item being recorded is not swapped out.
        RunOnUiThread(() =>
        {
            if (!IsRecording)
            {
                Refresh();
            }
        });
    }

    private void Refresh()
    {
        // Playback is stopped first because the cleared items are replaced by new instances, and
        // currentPlaybackItem would otherwise point at a removed one.
        StopPlayback();
        Items.Clear();

        // All user collections are listed, read-only ones included; editing is restricted per item
        // through IsReadOnly in CanEdit.
        foreach (var collection in activeSpeechCommands.UserGlobalSpeechCommands)
        {
            foreach (var speechCommand in collection.SpeechCommands)
            {
                if (speechCommand.IsSimpleAcousticPronunciationCommand())
                {
                    Items.Add(new AcousticPronunciationItemViewModel(speechCommand, collection));
                }
            }
        }

        OnPropertyChanged(nameof(HasItems));
    }

    private bool CanStartNewRecording()
    {
        return !IsRecording
               && !IsSaving
               && userInformation.SelectedMicrophone is not null
               && !string.IsNullOrWhiteSpace(NewText)
               && GetWritablePersonalCollection() is not null;
    }

    private bool CanEdit(AcousticPronunciationItemViewModel? item)
    {
        // Items.Contains rejects an item left over from before the last Refresh.
        return item is not null && !item.IsReadOnly && !IsRecording && !IsSaving && Items.Contains(item);
    }

    private bool CanSaveText(AcousticPronunciationItemViewModel? item)
    {
        return CanEdit(item) && item!.HasChanges && !string.IsNullOrWhiteSpace(item.Text);
    }

    private void StartNewRecording()
    {
        // Re-checked because Execute can be invoked without a preceding CanExecute.
        if (!CanStartNewRecording())
        {
            return;
        }

        // Example: NewText "  hello " is saved as the command name and inserted text "hello".
        recordingText = NewText.Trim();
        recordingAudioId = Guid.NewGuid();
        StartRecording(null);
    }

    private void StartRecording(AcousticPronunciationItemViewModel? item)
    {
        StopPlayback();

        try
        {
            // With no selected device or no input devices, IsMicrophoneAvailable is called and
            // recording does not start.
            if (userInformation.SelectedMicrophone is null || AudioInputs.DeviceCount() == 0)
            {
                validateMicrophone.IsMicrophoneAvailable();
                return;
            }

            microphone = new Microphone(
                Constants.DefaultMicrophoneSettings,
                userInformation.SelectedMicrophone.InputDeviceNumber);
            // Throws before the writer is created if the device's format differs from 16
            // kHz/16-bit/mono; the catch below then runs FinishRecording, which finds microphone
            // set and disposes it.
            ValidateAudioFormat(microphone.GetSampleRate(), microphone.GetBitsPerSample(), microphone.GetChannels());

            recordingStream = new MemoryStream();
            // The WAV is built entirely in memory; its bytes are taken out in FinishRecording.
            recordingWriter = new WaveFileWriter(recordingStream, new WaveFormat(AudioSampleRate, AudioBitsPerSample, AudioChannels));
            recordingItem = item;
            recordingStopQueued = false;

            // Handlers are attached before StartRecording so no early buffer is missed;
            // FinishRecording detaches them.
            microphone.OnRawAudioAvailable += Microphone_OnRawAudioAvailable;
            microphone.OnAudioInputStopped += Microphone_OnAudioInputStopped;

            if (item is not null)
            {
                item.IsRecording = true;
            }

            // Set before the device starts, so the commands are already disabled when audio begins
            // to arrive.
            IsRecording = true;
            microphone.StartRecording();
            StatusMessage = $"Recording '{recordingText}' with {SelectedMicrophoneName}…";
        }
        catch (Exception exception)
        {
            // The partial setup is torn down without saving before the error is shown.
            logger.LogError(exception, "Could not start an acoustic pronunciation recording");
            FinishRecording(saveRecording: false);
            ShowError("Could not start recording. " + exception.Message);
        }
    }

    private void Microphone_OnRawAudioAvailable(object? sender, byte[] audio)
    {
        try
        {
            var shouldStopRecording = false;

            lock (recordingWriterLock)
            {
                // Buffers from a microphone that FinishRecording has already detached, or arriving
                // after the writer is gone, are dropped.
                if (!ReferenceEquals(sender, microphone) || recordingWriter is null)
                {
                    return;
                }

                // Writes are clipped to the byte cap and to whole sample frames. Example: with 5
                // bytes left and a 3200-byte buffer, Min gives 5, then 5 % BlockAlign (2) removes
                // 1, so 4 bytes are written; once nothing is left, Max clamps to 0 and nothing is
                // written.
                var remainingBytes = MaximumAudioBytes - recordingWriter.Length;
                var bytesToWrite = (int)Math.Min(audio.Length, Math.Max(remainingBytes, 0));
                bytesToWrite -= bytesToWrite % recordingWriter.WaveFormat.BlockAlign;

                if (bytesToWrite > 0)
                {
                    recordingWriter.Write(audio.AsSpan(0, bytesToWrite));
                }

                // Reaching the cap queues one FinishRecording; the flag keeps later buffers, which
                // keep arriving until the microphone stops, from queuing more.
                if (recordingWriter.Length >= MaximumAudioBytes && !recordingStopQueued)
                {
                    recordingStopQueued = true;
                    shouldStopRecording = true;
                }
            }

            if (shouldStopRecording)
            {
                // FinishRecording runs on the UI thread because it changes bound properties and
                // command states.
                RunOnUiThread(() => FinishRecording(saveRecording: true));
            }
        }
        catch (Exception exception)
        {
            // Any write failure discards the recording and reports the error on the UI thread.
            RunOnUiThread(() =>
            {
                FinishRecording(saveRecording: false);
                ShowError("Could not record audio. " + exception.Message);
            });
        }
    }

    private void Microphone_OnAudioInputStopped(object? sender, EventArgs e)
    {
        RunOnUiThread(() =>
        {
            // Ignores a stop from a microphone that has been replaced, or one that arrives after
            // the recording has already finished.
            if (!ReferenceEquals(sender, microphone) || !IsRecording)
            {
                return;
            }

            logger.LogWarning("The microphone stopped during an acoustic pronunciation recording");
            // A device that stops on its own still keeps what was recorded so far.
            FinishRecording(saveRecording: true);
        });
    }

    private void FinishRecording(bool saveRecording)
    {
        // Repeated calls, such as a queued size-limit stop after the user's stop, return here once
        // everything is torn down.
        if (!IsRecording && microphone is null && recordingWriter is null)
        {
            return;
        }

        // State is captured into locals and cleared before the device is stopped, so a nested or
        // queued call finds nothing left to finish.
        var item = recordingItem;
        recordingItem = null;
        recordingStopQueued = false;
        if (item is not null)
        {
            item.IsRecording = false;
        }

        IsRecording = false;

        // Handlers are removed before StopRecording so its final buffers and stop event are not
        // processed.
        var localMicrophone = microphone;
        microphone = null;
        if (localMicrophone is not null)
        {
            localMicrophone.OnRawAudioAvailable -= Microphone_OnRawAudioAvailable;
            localMicrophone.OnAudioInputStopped -= Microphone_OnAudioInputStopped;
            try
            {
                localMicrophone.StopRecording();
            }
            catch (Exception exception)
            {
                // If the device did not stop cleanly, the captured audio is discarded.
                saveRecording = false;
                logger.LogWarning(exception, "Could not stop the acoustic pronunciation microphone cleanly");
            }
            finally
            {
                try
                {
                    localMicrophone.Dispose();
                }
                catch (Exception exception)
                {
                    logger.LogWarning(exception, "Could not dispose the acoustic pronunciation microphone cleanly");
                }
            }
        }

        byte[]? wavAudio = null;
        try
        {
            lock (recordingWriterLock)
            {
                // Length is read before Dispose; disposing the writer finalizes the WAV header, so
                // ToArray returns a complete file.
                var hasRecordedData = recordingWriter?.Length > 0;
                recordingWriter?.Dispose();
                if (saveRecording && hasRecordedData && recordingStream is not null)
                {
                    wavAudio = recordingStream.ToArray();
                }
            }

            // A requested save with no data reports an error; with saveRecording false nothing is
            // saved or reported.
            if (saveRecording && wavAudio is null)
            {
                ShowError("The recording did not contain any audio.");
            }
            else if (wavAudio is not null)
            {
                // Validation throws on a wrong format, empty data or more than 10 s, and the catch
                // below then shows the error.
                ValidateAudio(wavAudio);
                if (item is null)
                {
                    // Saves are started without awaiting; SaveCollectionAsync catches and reports
                    // its own failures. The id and text are passed in now because the next
                    // recording overwrites those fields.
                    _ = SaveNewRecordingAsync(wavAudio, recordingAudioId, recordingText);
                }
                else
                {
                    _ = ReplaceRecordingAsync(item, wavAudio);
                }
            }
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Could not finish an acoustic pronunciation recording");
            ShowError("Could not save the recording. " + exception.Message);
        }
        finally
        {
            // Runs on every path, so the next StartRecording begins with no writer or stream.
            recordingWriter = null;
            recordingStream?.Dispose();
            recordingStream = null;
        }
    }

    private async Task SaveNewRecordingAsync(byte[] wavAudio, Guid audioId, string text)
    {
        // Looked up again because the writable collection can change while the recording was
        // running.
        var collection = GetWritablePersonalCollection();
        if (collection is null)
        {
            ShowError("No writable personal speech-command collection is available.");
            return;
        }

        // The trigger carries the serialized WAV and its id; the action inserts the same text that
        // names the command.
        var speechCommand = new SpeechCommand
        {
            Name = text,
            IsEnabled = true,
            IsFullWord = true,
            IsTriggerIsolated = false,
            Triggers = new List<string> { AcousticPronunciationTrigger.Serialize(wavAudio, audioId) },
            Actions = new List<BaseAction> { new ActionText { Text = text } }
        };

        var didSave = await SaveCollectionAsync(collection, commands =>
        {
            commands.Add(speechCommand);
        }, "Saved pronunciation audio for '" + text + "'.");

        // NewText is cleared only after a successful save, so a failed or skipped save keeps it
        // for another attempt.
        if (didSave)
        {
            NewText = string.Empty;
        }
    }

    private async Task ReplaceRecordingAsync(AcousticPronunciationItemViewModel item, byte[] wavAudio)
    {
        var updatedCommand = item.CreateUpdatedCommand(wavAudio);
        await SaveCollectionAsync(item.Collection, commands =>
        {
            ReplaceCommand(commands, item.SpeechCommand, updatedCommand);
        }, "Updated pronunciation audio for '" + item.Text.Trim() + "'.");
    }

    private async Task SaveTextAsync(AcousticPronunciationItemViewModel? item)
    {
        if (!CanSaveText(item) || item is null)
        {
            return;
        }

        var updatedCommand = item.CreateUpdatedCommand();
        await SaveCollectionAsync(item.Collection, commands =>
        {
            ReplaceCommand(commands, item.SpeechCommand, updatedCommand);
        }, "Saved the inserted text '" + item.Text.Trim() + "'.");
    }

    private async Task DeleteAsync(AcousticPronunciationItemViewModel? item)
    {
        if (!CanEdit(item) || item is null)
        {
            return;
        }

        // Without a confirmation callback, or if the user declines, nothing is deleted.
        if (ConfirmDeleteAsync is null || !await ConfirmDeleteAsync(item))
        {
            return;
        }

        // Re-checked after the awaited dialog, since a recording, save or Refresh may have started
        // meanwhile.
        if (!CanEdit(item))
        {
            return;
        }

        if (ReferenceEquals(currentPlaybackItem, item))
        {
            StopPlayback();
        }

        await SaveCollectionAsync(item.Collection, commands =>
        {
            RemoveCommand(commands, item.SpeechCommand);
        }, "Deleted pronunciation audio for '" + item.Text + "'.");
    }

    private async Task<bool> SaveCollectionAsync(
        UserGlobalSpeechCommandsWithInfo collection,
        Action<List<SpeechCommand>> update,
        string successMessage)
    {
        // Only one save runs at a time; a save requested while another is running returns false
        // without writing anything.
        if (IsSaving)
        {
            return false;
        }

        IsSaving = true;
        try
        {
            // The update works on a copy, so the collection's own list is not modified by it.
            var updatedCommands = collection.SpeechCommands.ToList();
            update(updatedCommands);
            await speechCommandsService.SaveUserSpeechCommands(
                collection.Information.PostProcessId,
                updatedCommands,
                CancellationToken.None);

            // Commands are reloaded after storing; the status message is set only once both have
            // succeeded.
            await speechCommandsService.ReloadSpeechCommands();
            StatusMessage = successMessage;
            return true;
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Could not save acoustic pronunciation speech commands");
            // Exceptions from update, such as ReplaceCommand not finding its command, also end up
            // here.
            ShowError("Could not save the pronunciation audio. " + exception.Message);
            return false;
        }
        finally
        {
            IsSaving = false;
        }
    }

    private static void ReplaceCommand(List<SpeechCommand> commands, SpeechCommand existingCommand, SpeechCommand updatedCommand)
    {
        // Matched by reference, not by value; if the object is no longer in the list, the save is
        // aborted with an exception.
        var index = commands.FindIndex(command => ReferenceEquals(command, existingCommand));
        if (index < 0)
        {
            throw new InvalidOperationException("The speech command is no longer in the personal collection.");
        }

        commands[index] = updatedCommand;
    }

    private static void RemoveCommand(List<SpeechCommand> commands, SpeechCommand existingCommand)
    {
        var index = commands.FindIndex(command => ReferenceEquals(command, existingCommand));
        if (index < 0)
        {
            throw new InvalidOperationException("The speech command is no longer in the personal collection.");
        }

        commands.RemoveAt(index);
    }

    private UserGlobalSpeechCommandsWithInfo? GetWritablePersonalCollection()
    {
        // Returns null when no collection has write access, which disables recording.
        return activeSpeechCommands.UserGlobalSpeechCommands.FirstOrDefault(collection => collection.Information.HasWriteAccess);
    }

    private void PlayPause(object? parameter)
    {
        if (parameter is not AcousticPronunciationItemViewModel item)
        {
            return;
        }

        // A second click on the item that owns the live session toggles pause and resume on the
        // same device instead of restarting.
        if (ReferenceEquals(currentPlaybackItem, item) && playbackSession is not null)
        {
            if (item.IsPlaying)
            {
                playbackSession.Device.Pause();
                item.IsPlaying = false;
                item.IsPaused = true;
                StatusMessage = $"Paused '{item.Text}'.";
            }
            else
            {
                playbackSession.Device.Play();
                item.IsPlaying = true;
                item.IsPaused = false;
                StatusMessage = $"Playing '{item.Text}'.";
            }

            return;
        }

        // Any other item's playback is stopped before a new session is built.
        StopPlayback();

        WaveFileReader? playbackReader = null;
        PlaybackSession? startedSession = null;
        try
        {
            // If the WAV reader cannot be created, the stream it would have owned is disposed
            // here, since no reader exists to dispose it.
            var audioStream = new MemoryStream(item.GetAudio(), writable: false);
            try
            {
                playbackReader = new WaveFileReader(audioStream);
            }
            catch
            {
                audioStream.Dispose();
                throw;
            }

            ValidateAudio(playbackReader);
            var device = new WaveOut();
            startedSession = new PlaybackSession(device, playbackReader);
            // The handler captures this session, so a late stop from an earlier session cannot
            // clear the current one; the session stores it for unsubscribing in Dispose.
            EventHandler<StoppedEventArgs> stoppedHandler = (_, e) => PlaybackDevice_PlaybackStopped(startedSession, e);
            startedSession.StoppedHandler = stoppedHandler;
            device.PlaybackStopped += stoppedHandler;
            device.Init(playbackReader);
            playbackSession = startedSession;
            currentPlaybackItem = item;
            item.IsPlaying = true;
            item.IsPaused = false;
            device.Play();
            StatusMessage = $"Playing '{item.Text}'.";
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Could not play acoustic pronunciation audio trigger {AudioTriggerId}", item.AudioId);
            // Playback state is reset only if it points at the failed session; both are also null
            // when the failure happens before the session exists.
            if (ReferenceEquals(playbackSession, startedSession))
            {
                playbackSession = null;
                currentPlaybackItem = null;
                item.IsPlaying = false;
                item.IsPaused = false;
            }

            // Disposing the session also disposes the reader; without a session, only the reader
            // needs disposing.
            if (startedSession is not null)
            {
                try
                {
                    startedSession.Dispose();
                }
                catch (Exception disposeException)
                {
                    logger.LogWarning(disposeException, "Could not dispose failed audio playback");
                }
            }
            else
            {
                playbackReader?.Dispose();
            }

            ShowError($"Could not play '{item.Text}'. {exception.Message}");
        }
    }

    private void PlaybackDevice_PlaybackStopped(PlaybackSession session, StoppedEventArgs e)
    {
        RunOnUiThread(() =>
        {
            // Only the session that is still current resets the item; a stale session is just
            // disposed.
            if (ReferenceEquals(playbackSession, session))
            {
                playbackSession = null;
                if (currentPlaybackItem is not null)
                {
                    currentPlaybackItem.IsPlaying = false;
                    currentPlaybackItem.IsPaused = false;
                    currentPlaybackItem = null;
                }
            }

            try
            {
                session.Dispose();
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Could not dispose acoustic pronunciation audio playback");
            }

            // Errors reported by the device are shown except during Dispose.
            if (e.Exception is not null && !isDisposing)
            {
                ShowError("Audio playback stopped. " + e.Exception.Message);
            }
        });
    }

    private void StopPlayback()
    {
        if (currentPlaybackItem is not null)
        {
            currentPlaybackItem.IsPlaying = false;
            currentPlaybackItem.IsPaused = false;
            currentPlaybackItem = null;
        }

        // Only stops the device; the session itself is disposed in PlaybackDevice_PlaybackStopped
        // when the stop event arrives.
        var localSession = playbackSession;
        playbackSession = null;

        if (localSession is not null)
        {
            try
            {
                localSession.Device.Stop();
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Could not stop acoustic pronunciation playback");
            }
        }
    }

    private static void ValidateAudio(byte[] wavAudio)
    {
        using var stream = new MemoryStream(wavAudio);
        // A reader over the finished bytes, so header format and duration are checked as a player
        // would see them.
        using var wave = new WaveFileReader(stream);
        ValidateAudio(wave);
    }

    private static void ValidateAudio(WaveStream wave)
    {
        ValidateAudioFormat(wave.WaveFormat.SampleRate, wave.WaveFormat.BitsPerSample, wave.WaveFormat.Channels);
        // Length counts audio data bytes; a header-only file fails here.
        if (wave.Length == 0)
        {
            throw new InvalidDataException("The recording does not contain any audio.");
        }

        // Exactly 10 s, the recording cap, passes; anything longer is rejected.
        if (wave.TotalTime > TimeSpan.FromSeconds(MaximumAudioSeconds))
        {
            throw new InvalidDataException($"The recording cannot be longer than {MaximumAudioSeconds} seconds.");
        }
    }

    private static void ValidateAudioFormat(int sampleRate, int bitsPerSample, int channels)
    {
        if (sampleRate != AudioSampleRate || bitsPerSample != AudioBitsPerSample || channels != AudioChannels)
        {
            throw new InvalidDataException($"Audio must be {AudioBitsPerSample} kHz, {AudioBitsPerSample}-bit, mono WAV.");
        }
    }

    private void ShowError(string message)
    {
        StatusMessage = message;
        MessageBox.Show(message, "Acoustic pronunciation audio", MessageBoxButton.OK, MessageBoxImage.Warning);
    }

    private void RefreshCommands()
    {
        // Null-conditional calls cover setters that run before the constructor has assigned every
        // command.
        RefreshCommand?.InvokeCanExecuteChanged();
        StartRecordingCommand?.InvokeCanExecuteChanged();
        StopRecordingCommand?.InvokeCanExecuteChanged();
        PlayPauseCommand?.InvokeCanExecuteChanged();
        SaveTextCommand?.InvokeCanExecuteChanged();
        DeleteCommand?.InvokeCanExecuteChanged();
    }

    private static void RunOnUiThread(Action action)
    {
        // Runs inline without a dispatcher or when already on the UI thread; otherwise it queues
        // the action asynchronously, so it runs later and the caller does not wait.
        if (Application.Current?.Dispatcher == null || Application.Current.Dispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            Application.Current.Dispatcher.BeginInvoke(action);
        }
    }

    public override void Dispose()
    {
        if (isDisposing)
        {
            return;
        }

        // Set first so that playback stops triggered below do not show error dialogs.
        isDisposing = true;
        userInformation.PropertyChanged -= UserInformation_PropertyChanged;
        activeSpeechCommands.SpeechCommandsChanged -= ActiveSpeechCommands_SpeechCommandsChanged;
        StopPlayback();
        // An unfinished recording is discarded on disposal, unlike Deactivate, which keeps it.
        FinishRecording(saveRecording: false);
        base.Dispose();
    }

    /// <summary>
    /// Owns one WaveOut device and the reader it plays; disposing releases both.
    /// </summary>
    private sealed class PlaybackSession : IDisposable
    {
        private int isDisposed;

        public PlaybackSession(WaveOut device, WaveFileReader reader)
        {
            Device = device;
            Reader = reader;
        }

        public WaveOut Device { get; }

        public WaveFileReader Reader { get; }

        public EventHandler<StoppedEventArgs>? StoppedHandler { get; set; }

        public void Dispose()
        {
            // Interlocked.Exchange lets only the first Dispose run, whether it comes from the stop
            // handler or the failure path in PlayPause.
            if (Interlocked.Exchange(ref isDisposed, 1) != 0)
            {
                return;
            }

            if (StoppedHandler is not null)
            {
                // Unhooked before the device is disposed, so no further stop event reaches the
                // view model for this session.
                Device.PlaybackStopped -= StoppedHandler;
            }

            try
            {
                Device.Dispose();
            }
            finally
            {
                // The reader is disposed even if disposing the device throws.
                Reader.Dispose();
            }
        }
    }
}
