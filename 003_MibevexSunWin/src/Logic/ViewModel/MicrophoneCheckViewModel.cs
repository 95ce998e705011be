/*
 * Drives a microphone check dialog. It lists the audio inputs, records a test clip to a fixed WAV
 * file in the work folder, and can play that clip back or copy it elsewhere. Ok then stores the
 * chosen device. Each state property re-queries CanExecute on the commands that depend on it, so
 * buttons enable and disable as listing, recording and playback start and stop. The constructor
 * deletes any old check file and starts the list refresh. Recording feeds the volume meter until
 * the user stops it, the device stops on its own, or the view model is disposed.
 */
using NAudio.Wave;
using Mibevex.AudioIn;
using Mibevex.AudioIn.Settings;
using Mibevex.AudioIn.UI;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using WinForms = System.Windows.Forms;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public class MicrophoneCheckViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts with a backslash because it is appended directly to the value of the windir
        /// environment variable.
        /// </summary>
        private const string OpenWindowsMicrophoneWindowRunFile = "\\System32\\rundll32.exe";
        private const string OpenWindowsMicrophoneWindowRunArgs = "shell32.dll,Control_RunDLL mmsys.cpl,,1";

        private IEnumerable<AudioInput> _Microphones;
        public IEnumerable<AudioInput> Microphones
        {
            get => _Microphones;
            private set
            {
                // StartRecordingCommand depends on the list being non-null and non-empty, so its
                // CanExecute is re-queried on each change.
                SetField(ref _Microphones, value);
                StartRecordingCommand.InvokeCanExecuteChanged();
            }
        }
        private AudioInput _SelectedMicrophone;
        public AudioInput SelectedMicrophone
        {
            get => _SelectedMicrophone;
            set
            {
                SetField(ref _SelectedMicrophone, value);
                StartRecordingCommand.InvokeCanExecuteChanged();
            }
        }
        private bool _IsUpdatingMicrophoneList;
        public bool IsUpdatingMicrophoneList
        {
            get => _IsUpdatingMicrophoneList;
            private set
            {
                SetField(ref _IsUpdatingMicrophoneList, value);
                UpdateMicrophoneListCommand.InvokeCanExecuteChanged();
            }
        }
        /// <summary>
        /// Created once and rebound to each new Microphone instance through SetVolumeMeterSource.
        /// </summary>
        public VolumeMeterVM VolumeMeterVM { get; } = new VolumeMeterVM();
        private bool _IsRecording;
        public bool IsRecording
        {
            get => _IsRecording;
            private set
            {
                SetField(ref _IsRecording, value);
                StartRecordingCommand.InvokeCanExecuteChanged();
            }
        }
        private bool _IsOpeningWindowsMicrophoneWindow;
        public bool IsOpeningWindowsMicrophoneWindow
        {
            get => _IsOpeningWindowsMicrophoneWindow;
            private set
            {
                SetField(ref _IsOpeningWindowsMicrophoneWindow, value);
                OpenWindowsMicrophoneWindowCommand.InvokeCanExecuteChanged();
            }
        }
        private bool _IsPlayingAudio;
        public bool IsPlayingAudio
        {
            get => _IsPlayingAudio;
            private set
            {
                SetField(ref _IsPlayingAudio, value);
                PlaybackRecordingCommand.InvokeCanExecuteChanged();
                StopPlaybackRecordingCommand.InvokeCanExecuteChanged();
                StartRecordingCommand.InvokeCanExecuteChanged();
            }
        }
        private string _WarningMessage;
        public string WarningMessage
        {
            get => _WarningMessage;
            private set => SetField(ref _WarningMessage, value);
        }
        /// <summary>
        /// Computed from WarningMessage, so it is false for null, empty or whitespace-only text.
        /// </summary>
        public bool ContainsWarningMessage => !string.IsNullOrWhiteSpace(WarningMessage);

        /// <summary>
        /// Replaced by a new instance on each recording start and disposed when that recording
        /// ends.
        /// </summary>
        private IMicrophone microphone;
        /// <summary>
        /// One output instance is shared by every playback and stopped by StopPlaybackRecording.
        /// </summary>
        private AudioOut audioOut = new AudioOut();
        private readonly UserInformation userInformation;
        private readonly StopRecognizerCommand stopRecognizerCommand;
        private readonly ILogger<MicrophoneCheckViewModel> logger;
        /// <summary>
        /// SaveAudioFile is both the recording target and the marker that playback and saving check
        /// for.
        /// </summary>
        private MicrophoneSettings microphoneSettings;
        /// <summary>
        /// Holds the stream currently playing; the polling task in PlaybackRecording reads its
        /// position until it ends or is set to null.
        /// </summary>
        private RawSourceWaveStream audioStream;

        public RelayCommand UpdateMicrophoneListCommand { get; }
        public RelayCommand StartRecordingCommand { get; }
        public RelayCommand StopRecordingCommand { get; }
        public RelayCommand PlaybackRecordingCommand { get; }
        public RelayCommand StopPlaybackRecordingCommand { get; }
        public RelayCommand SaveRecordingToFileCommand { get; }
        public RelayCommand OpenWindowsMicrophoneWindowCommand { get; }
        public RelayCommand OkCommand { get; }

        public MicrophoneCheckViewModel(UserInformation UserInformation, string workfolder, string warningMessage, StopRecognizerCommand stopRecognizerCommand, ILogger<MicrophoneCheckViewModel> logger)
        {
            userInformation = UserInformation;
            WarningMessage = warningMessage;
            this.stopRecognizerCommand = stopRecognizerCommand;
            this.logger = logger;

            // The command runs the async method without the caller awaiting it, so the constructor
            // returns while the list is still loading.
            UpdateMicrophoneListCommand = new RelayCommand(async o => await UpdateMicrophoneListAsync(), o => !IsUpdatingMicrophoneList);
            // Recording needs a selected device and a non-empty list, and it must not overlap an
            // ongoing recording or playback.
            StartRecordingCommand = new RelayCommand(o => StartRecording(), o => !IsRecording && SelectedMicrophone != null && !IsPlayingAudio && Microphones != null && Microphones.Count() > 0);
            StopRecordingCommand = new RelayCommand(o => StopRecording(), o => IsRecording);
            // IsAudioFileAvailable checks the disk each time, so these buttons light up only once
            // a recording has produced the file.
            PlaybackRecordingCommand = new RelayCommand(o => PlaybackRecording(), o => !IsRecording && !IsPlayingAudio && IsAudioFileAvailable());
            StopPlaybackRecordingCommand = new RelayCommand(o => StopPlaybackRecording(), o => IsPlayingAudio);
            SaveRecordingToFileCommand = new RelayCommand(o => SaveRecordingToFile(), o => !IsRecording && IsAudioFileAvailable());
            OpenWindowsMicrophoneWindowCommand = new RelayCommand(async o => await OpenWindowsMicrophoneWindow(), o => !IsOpeningWindowsMicrophoneWindow);
            OkCommand = new RelayCommand(o => Ok(), o => SelectedMicrophone != null);

            // SaveAllAudio together with SaveAudioFile makes each recording write to
            // microphone_check.wav in the given work folder.
            microphoneSettings = new MicrophoneSettings()
            {
                EnableSilenceDetection = true,
                SilenceThreashold = 30,
                TrailingSilence = 250,
                SaveAllAudio = true,
                SaveAudioFile = System.IO.Path.Combine(workfolder, "microphone_check.wav"),
            };
            // Removing a leftover file keeps playback and saving disabled until this session has
            // recorded something.
            if (File.Exists(microphoneSettings.SaveAudioFile))
            {
                File.Delete(microphoneSettings.SaveAudioFile);
            }

            // Seeded from the stored choice so that the refresh can reselect the same device if it
            // is still present.
            SelectedMicrophone = UserInformation.SelectedMicrophone;
            UpdateMicrophoneListCommand.Execute(null);
        }

        /// <summary>
        /// Enumerates inputs on a worker thread while IsUpdatingMicrophoneList keeps the refresh
        /// command disabled. If enumeration throws, a warning is shown and the list stays empty, so
        /// SelectedMicrophone ends up null.
        /// </summary>
        private async Task UpdateMicrophoneListAsync()
        {
            logger.LogInformation("User action: Update microphone list");
            IsUpdatingMicrophoneList = true;

            bool isGettingAudioInputs = true;
            IEnumerable<AudioInput> microphones = new List<AudioInput>();
            await Task.Run(() =>
            {
                try
                {
                    microphones = AudioInputs.GetAudioInputs();
                }
                catch (Exception e)
                {
                    logger.LogWarning(e, "Failed to start recognizer, could not create the microphone");
                    MessageBox.Show(string.Format(Localize.Value<string>("MicrophoneCheckWindow.FailedToListMicrophones.Message"), e.ToString()), Localize.Value<string>("MicrophoneCheckWindow.FailedToListMicrophones.Title"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                isGettingAudioInputs = false;
            });
            while (isGettingAudioInputs)
                await Task.Delay(100);

            // For example, if the stored device is listed again with the same GUIDs and product
            // name, the instance from the new list replaces the old one. Otherwise the default
            // input from the new list is chosen.
            if (microphones.Count() > 0)
            {
                if (SelectedMicrophone != null)
                {
                    var previousSelected = microphones.Where(m => IsSameMicrophone(m, SelectedMicrophone)).FirstOrDefault();
                    if (previousSelected != null)
                    {
                        SelectedMicrophone = previousSelected;  // Previous selected microphone is still available, select that.
                    }
                    else
                    {
                        SelectedMicrophone = AudioInputs.GetDefaultAudioInput(microphones); // Previous selected microphone not available, select default microphone.
                    }
                }
                else
                {
                    SelectedMicrophone = AudioInputs.GetDefaultAudioInput(microphones);
                }
            }
            else
            {
                SelectedMicrophone = null;  // No microphones available.
            }

            this.Microphones = microphones;
            await Task.Delay(25);
            IsUpdatingMicrophoneList = false;
        }

        /// <summary>
        /// Compares four identity fields rather than references. If either side is null the result
        /// is false, so two nulls never count as the same device.
        /// </summary>
        private bool IsSameMicrophone(AudioInput mic1, AudioInput mic2)
        {
            return mic1 != null && mic2 != null &&
                    mic1.NameGuid == mic2.NameGuid &&
                    mic1.ProductGuid == mic2.ProductGuid &&
                    mic1.ManufacturerGuid == mic2.ManufacturerGuid &&
                    mic1.ProductName == mic2.ProductName;
        }

        /// <summary>
        /// Launches rundll32 from the Windows directory with fixed arguments. The flag blocks
        /// repeated clicks until 500 ms after the launch.
        /// </summary>
        private async Task OpenWindowsMicrophoneWindow()
        {
            IsOpeningWindowsMicrophoneWindow = true;
            var windowsDir = "windir";
            var openFilePath = Environment.GetEnvironmentVariable(windowsDir);
            // If windir cannot be read, an error box is shown and the method returns without
            // launching anything.
            if (openFilePath == null)
            {
                WinForms.MessageBox.Show($"Failed to open Windows Microphones. {Environment.NewLine}{Environment.NewLine}Failed to get the environment variable '{windowsDir}'", "Mibevex SUN - Failed to open Windows Microphones", WinForms.MessageBoxButtons.OK, WinForms.MessageBoxIcon.Error);
                return;
            }
            var runFile = openFilePath + OpenWindowsMicrophoneWindowRunFile;

            logger.LogInformation("User action: Open Windows Microphone Window: " + runFile + " " + OpenWindowsMicrophoneWindowRunArgs);
            Process.Start(runFile, OpenWindowsMicrophoneWindowRunArgs);
            await Task.Delay(500);
            IsOpeningWindowsMicrophoneWindow = false;
        }

        /// <summary>
        /// Builds a new Microphone on the selected device's InputDeviceNumber with the shared
        /// settings. The stopped handler is subscribed and the meter is bound before recording
        /// starts, so samples and an early stop are both seen.
        /// </summary>
        private void StartRecording()
        {
            logger.LogInformation("User action: Start microphone check recording");
            if (SelectedMicrophone != null)
            {
                try
                {
                    microphone = new Microphone(microphoneSettings, SelectedMicrophone.InputDeviceNumber);
                    microphone.OnAudioInputStopped += Microphone_OnAudioInputStopped;
                    VolumeMeterVM.SetVolumeMeterSource(microphone);
                    microphone.StartRecording();
                    VolumeMeterVM.Start();
                    IsRecording = true;
                }
                catch (Exception e)
                {
                    // Tears down the meter and device in the same way as StopRecording, and leaves
                    // IsRecording false so recording can be started again.
                    logger.LogInformation($"Failed to start the microphone check recording: {e}");
                    MessageBox.Show(string.Format(Localize.Value<string>("MicrophoneCheckWindow.FailedToStartMicrophone.Message"), e.ToString()), Localize.Value<string>("MicrophoneCheckWindow.FailedToStartMicrophone.Title"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    VolumeMeterVM.Stop();
                    microphone?.StopRecording();
                    ((IDisposable)microphone)?.Dispose();
                    IsRecording = false;
                }
            }
        }

        /// <summary>
        /// Runs when the device stops without the user asking, for example when it is unplugged. It
        /// applies the same teardown as StopRecording.
        /// </summary>
        private void Microphone_OnAudioInputStopped(object sender, EventArgs e)
        {
            logger.LogInformation("User action: Microphone suddenly stopped. Did the user unplug the Microphone?");
            IsRecording = false;
            microphone?.StopRecording();
            ((IDisposable)microphone)?.Dispose();
            VolumeMeterVM.Stop();
        }

        /// <summary>
        /// Stops and disposes the device and the meter first. The flag is then cleared through the
        /// dispatcher, so the property change and the CanExecute updates run on the UI thread.
        /// </summary>
        private void StopRecording()
        {
            logger.LogInformation("User action: Stop microphone check recording");
            microphone?.StopRecording();
            ((IDisposable)microphone)?.Dispose();
            VolumeMeterVM.Stop();
            // If there is no current Application, the null-conditional skips the call and
            // IsRecording keeps its value.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                IsRecording = false;
            });
        }

        private bool IsAudioFileAvailable()
        {
            return File.Exists(microphoneSettings.SaveAudioFile);
        }

        /// <summary>
        /// Copies the sample data from the WAV file into memory so the file is not held open during
        /// playback. The data is then replayed as raw 16-bit mono at Constants.DefaultSampleRate. A
        /// background task polls every 50 ms until position reaches length, then clears
        /// IsPlayingAudio on the UI thread.
        /// </summary>
        private void PlaybackRecording()
        {
            logger.LogInformation("User action: Play audio");
            if (IsAudioFileAvailable() && !IsPlayingAudio)
            {
                IsPlayingAudio = true;

                // A stream left from an earlier playback is released before a new one is created.
                if (audioStream != null)
                    audioStream.Dispose();

                var memStream = new MemoryStream();
                using (WaveFileReader reader = new WaveFileReader(microphoneSettings.SaveAudioFile))
                {
                    reader.CopyTo(memStream);
                }
                // CopyTo leaves the position at the end, so it is rewound to 0 before the data is
                // wrapped for playback.
                memStream.Position = 0;

                var waveFormat = new WaveFormat(Constants.DefaultSampleRate, 16, 1);
                audioStream = new RawSourceWaveStream(memStream, waveFormat);
                audioOut.PlaySound(audioStream);

                Task.Run(async () =>
                {
                    // Once StopPlaybackRecording sets audioStream to null, both sides evaluate to
                    // null and compare equal, which also ends this loop.
                    while (audioStream?.Position != audioStream?.Length)
                        await Task.Delay(50);
                    Application.Current?.Dispatcher?.Invoke(() =>
                    {
                        IsPlayingAudio = false;
                    });
                });
            }
        }

        /// <summary>
        /// Stops output before disposing the stream. Setting the field to null ends the polling
        /// task started by PlaybackRecording.
        /// </summary>
        private void StopPlaybackRecording()
        {
            logger.LogInformation("User action: Stop audio playback");
            audioOut.Stop();
            IsPlayingAudio = false;
            audioStream?.Dispose();
            audioStream = null;
        }

        /// <summary>
        /// Copies the check file to a path the user picks, overwriting any existing file, and then
        /// opens Explorer with that file selected.
        /// </summary>
        private void SaveRecordingToFile()
        {
            logger.LogInformation("User action: Save audio");
            if (IsAudioFileAvailable())
            {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.Filter = "Waveform Audio File Format (*.wav)|*.wav";
                if (saveFileDialog.ShowDialog() == true)
                {
                    // The file is checked again because it could have been removed while the
                    // dialog was open.
                    if (IsAudioFileAvailable())
                    {
                        logger.LogInformation("Saves audio to from workfolder: '" + microphoneSettings.SaveAudioFile + "' to " + saveFileDialog.FileName);
                        File.Copy(microphoneSettings.SaveAudioFile, saveFileDialog.FileName, true);
                        Process.Start("explorer.exe", " /select, \"" + Path.GetFullPath(saveFileDialog.FileName) + "\"");
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing without a selection. A stored selection of null never matches, so the first
        /// choice also stops a running recognizer if its command can execute.
        /// </summary>
        private void Ok()
        {
            if (SelectedMicrophone == null)
                return;

            logger.LogInformation("User action: Selected microphone: " +
                $"FriendlyName: {SelectedMicrophone.FriendlyName}, " +
                $"DeviceFriendlyName: {SelectedMicrophone.DeviceFriendlyName}, " +
                $"NameGuid: {SelectedMicrophone.NameGuid}, " +
                $"ProductGuid: {SelectedMicrophone.ProductGuid}, " +
                $"ManufacturerGuid: {SelectedMicrophone.ManufacturerGuid}, " +
                $"ProductName: {SelectedMicrophone.ProductName}");

            /* If the previousl selected mic is different to the new one we have to stop the recognizer if it is running.
             * The recognizer holds an instance of the microphone itself and therefore its needed to be created with the correct microphone.
             */
            if ( !IsSameMicrophone(userInformation.SelectedMicrophone, SelectedMicrophone) &&
                    stopRecognizerCommand.CanExecute(null) )
            {
                logger.LogInformation("Is currently recognizing, will stop the recognizer due to the user have choosen a new microphone.");
                stopRecognizerCommand.Execute(null);
            }
            // The new choice is stored only after any stop, so the recognizer is rebuilt later
            // with this device.
            userInformation.SelectedMicrophone = SelectedMicrophone;
        }

        /// <summary>
        /// Stops playback and then recording through their commands. The CanExecute guards skip
        /// whichever of the two is not running.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (StopPlaybackRecordingCommand.CanExecute(null))
                StopPlaybackRecordingCommand.Execute(null);

            if (StopRecordingCommand.CanExecute(null))
                StopRecordingCommand.Execute(null);
        }
    }
}
