/*
 * Runs one live speech recognition session at a time. Run opens the selected microphone, creates a
 * recognizer or takes the one passed in, and awaits it until it ends, then unsubscribes and
 * disposes everything. Recognizer results go into a queue. Each time the recognizer reports
 * Dictating, a new HandleRecognitions loop drains that queue: final results become actions
 * delivered through the text field lock and the transfer service, while partial results only
 * update PartialRecognition. State, IsRunning and CanStart are raised for bindings, and selecting
 * a different model in the model manager force-stops the running session.
 */
using Mibevex.AudioIn;
using Mibevex.AudioIn.UI;
using Mibevex.Sun.Shared.Interface;
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.Model;
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.SunWin.Logic.Service.TextFieldLock;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using WindowsInput.Native;

namespace Mibevex.SunWin.Logic.Service;

public class LiveRecognition : BaseNotifyPropertyChanged, IDisposable
{
	private Mibevex.SunWin.Logic.Service.SpeechCommands.SpeechActionResults? _SpeechActionResults;
	private LiveRecognitionSpeechCommands _ActiveSpeechCommands;
	private readonly UserInformation userInformation;
	private readonly RecognizerModelManager recognizerModelManager;
	private readonly VolumeMeterVM volumeMeterVM;
	private readonly RecognitionToActionParser recognitionToActionParser;
	private readonly ITextTransferService textTransferFasade;
	private readonly TextFieldLockService textFieldLock;
	private readonly ValidateMicrophone validateMicrophone;
	private readonly ILogger<LiveRecognition> logger;
	/// <summary>
	/// Generation number of the HandleRecognitions loops; each Dictating notification bumps it, so
	/// older loops see a mismatch and exit.
	/// </summary>
	private int startCounter;
	/// <summary>
	/// Set only while Run is inside the recognizer's RunAsync and cleared in Run's finally block,
	/// so null means no recognizer is active.
	/// </summary>
	private IRecognizer? currentRecognizer;
	private bool _IsRunning;
	private bool _IsChangingModel;
	public string PartialRecognition
	{
		get
		{
			return _PartialRecognition ?? "";
		}
		set
		{
			SetField(ref _PartialRecognition, value, "PartialRecognition");
		}
	}

	public Mibevex.SunWin.Logic.Service.SpeechCommands.SpeechActionResults? SpeechActionResults
	{
		get
		{
			return _SpeechActionResults;
		}
		set
		{
			SetField(ref _SpeechActionResults, value, "SpeechActionResults");
		}
	}

	public LiveRecognitionSpeechCommands ActiveSpeechCommands
	{
		get
		{
			return _ActiveSpeechCommands;
		}
		set
		{
			SetField(ref _ActiveSpeechCommands, value, "ActiveSpeechCommands");
		}
	}

	/// <summary>
	/// Between Run setting IsRunning and a recognizer being assigned there is no recognizer yet, so
	/// this reads Connecting; once one is assigned, its own state is reported.
	/// </summary>
	public RecognizerState State
	{
		get
		{
			RecognizerState result;
			if (currentRecognizer == null)
			{
				if (!IsRunning)
				{
					result = RecognizerState.Offline;
				}
				else
				{
					result = RecognizerState.Connecting;
				}
			}
			else
			{
				result = currentRecognizer.State;
			}
			return result;
		}
	}

	private string? _PartialRecognition = "";

	/// <summary>
	/// Filled by Recognizer_OnRecognition and emptied by HandleRecognitions, so the recognizer's
	/// event handler only enqueues and never waits on text transfer.
	/// </summary>
	private ConcurrentQueue<RecognitionResult> recognitionQueue = new ConcurrentQueue<RecognitionResult>();

	/// <summary>
	/// Receives only final results, each stamped with the local time and the model that produced
	/// it.
	/// </summary>
	private ObservableCollection<RecognitionHistoryItem> history = new ObservableCollection<RecognitionHistoryItem>();
	public ObservableCollection<RecognitionHistoryItem> History => history;
	/// <summary>
	/// When set, FallbackTransfer uses this service instead of the injected one.
	/// </summary>
	public ITextTransferService? ForceTextTransferService { get; set; }


	public bool IsRunning
	{
		get
		{
			return _IsRunning;
		}
		set
		{
			// CanStart and State are both computed from IsRunning, so they are announced as
			// changed too.
			SetField(ref _IsRunning, value, "IsRunning");
			OnPropertyChanged("CanStart");
			OnPropertyChanged("State");
		}
	}

	public bool IsChangingModel
	{
		get
		{
			return _IsChangingModel;
		}
		set
		{
			SetField(ref _IsChangingModel, value, "IsChangingModel");
		}
	}

	/// <summary>
	/// True when not running and a live model is selected; changes reach bindings through
	/// IsRunning's setter and RecognizerModelManager_PropertyChanged.
	/// </summary>
	public bool CanStart => !IsRunning && recognizerModelManager.SelectedLiveRecognizerModel != null;

	public LiveRecognition(UserInformation userInformation, RecognizerModelManager recognizerModelManager, VolumeMeterVM volumeMeterVM, RecognitionToActionParser recognitionToActionParser, ITextTransferService textTransferFasade, TextFieldLockService textFieldLock, ValidateMicrophone validateMicrophone, ILogger<LiveRecognition> logger)
	{
		this.userInformation = userInformation;
		this.recognizerModelManager = recognizerModelManager;
		this.volumeMeterVM = volumeMeterVM;
		this.recognitionToActionParser = recognitionToActionParser;
		this.textTransferFasade = textTransferFasade;
		this.textFieldLock = textFieldLock;
		this.validateMicrophone = validateMicrophone;
		this.logger = logger;
		recognizerModelManager.PropertyChanged += RecognizerModelManager_PropertyChanged;
	}

	/// <summary>
	/// Any change in the model manager may affect CanStart, so it is raised first, and the rest
	/// applies only while a recognizer is active. If the selected model's Id differs from the
	/// running model's, including when no model is selected (null never equals a Guid), the session
	/// is force-stopped and Run's finally block cleans up.
	/// </summary>
	private void RecognizerModelManager_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		OnPropertyChanged("CanStart");
		if (currentRecognizer == null)
		{
			return;
		}
		if (e.PropertyName == "SelectedLiveRecognizerModel")
		{
			Guid? selectedModelId = recognizerModelManager.SelectedLiveRecognizerModel?.Id;
			Guid runningModelId = currentRecognizer.RecognizerModel.Id;
			if (selectedModelId != runningModelId)
			{
				ForceStop();
			}
		}
	}

	/// <summary>
	/// Stops the volume meter and asks the current recognizer to stop; with no active recognizer
	/// only the meter is stopped.
	/// </summary>
	public void Stop()
	{
		volumeMeterVM.Stop();
		if (currentRecognizer != null)
		{
			currentRecognizer.Stop();
		}
	}

	/// <summary>
	/// Returns at once while ForceStopAsync runs on the thread pool. Callers that need the session
	/// to have ended must wait for IsRunning to drop, as ChangeRecognizer does.
	/// </summary>
	public void ForceStop()
	{
		Task.Run(async delegate
		{
			await ForceStopAsync(default(CancellationToken));
		});
	}

	public async Task ForceStopAsync(CancellationToken token = default(CancellationToken))
	{
		volumeMeterVM.Stop();
		if (currentRecognizer != null)
		{
			await currentRecognizer.ForceStopAsync(token);
		}
	}

	/// <summary>
	/// Restarts recognition with the given recognizer, or with one for the selected model when
	/// null. IsChangingModel stays true from here until the new Run begins.
	/// </summary>
	public async Task ChangeRecognizer(IRecognizer? useRecognizer = null)
	{
		IsChangingModel = true;
		if (IsRunning)
		{
			ForceStop();
		}
		// Polls every 50 ms until Run's finally block sets IsRunning to false; a new Run started
		// any earlier would return without doing anything.
		while (IsRunning)
		{
			await Task.Delay(50);
		}
		// The new session is not awaited, so this method completes once the session has been
		// started, not when it ends.
		Task.Run(async delegate
		{
			await Run(useRecognizer);
		});
	}

	/// <summary>
	/// A second call while a session runs returns without effect. However the try block is left,
	/// the finally block disposes the recognizer and microphone, clears currentRecognizer and
	/// resets IsRunning, which makes CanStart true again.
	/// </summary>
	public async Task Run(IRecognizer? useRecognizer = null)
	{
		if (IsRunning)
		{
			return;
		}
		IsRunning = true;
		IsChangingModel = false;
		logger.LogInformation("Executing command: Start recording");
		PartialRecognition = " ";
		IRecognizer recognizer = null;
		IMicrophone micProcessor = null;
		try
		{
			try
			{
				// With no microphone selected or no input device present, the session ends here;
				// the validator is called and its return value is ignored.
				if (userInformation.SelectedMicrophone == null || AudioInputs.DeviceCount() == 0)
				{
					validateMicrophone.IsMicrophoneAvailable();
					return;
				}
				micProcessor = new Microphone(Constants.DefaultMicrophoneSettings, userInformation.SelectedMicrophone.InputDeviceNumber);
			}
			catch (Exception ex)
			{
				// If the microphone cannot be constructed, the failure is logged and shown to the
				// user with the exception text, and the session ends.
				logger.LogWarning(ex, "Failed to start recognizer, could not create the microphone");
				MessageBox.Show(string.Format(Localize.Value<string>("LiveRecognition.FailedToConnectToMicrophone.Message"), ex.ToString()), Localize.Value<string>("LiveRecognition.FailedToConnectToMicrophone.Title"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			// The volume meter reads from the same microphone the recognizer will use, but it only
			// starts once the recognizer reports Dictating.
			volumeMeterVM.SetVolumeMeterSource(micProcessor);
			if (recognizerModelManager.SelectedLiveRecognizerModel != null)
			{
				// Runs alongside recognizer setup and is awaited only after RunAsync returns.
				Task microphoneCheckTask = Task.Run(async delegate
				{
					await CheckMicrophone();
				});
				if (recognizerModelManager.SelectedLiveRecognizerModel != null || useRecognizer != null)
				{
					try
					{
						if (useRecognizer != null)
						{
							// A recognizer passed in is owned by this session from here on and is
							// disposed in the finally block like a created one.
							recognizer = useRecognizer;
						}
						else
						{
							if (recognizerModelManager.SelectedLiveRecognizerModel == null)
							{
								throw new NotImplementedException("Expected either a preset recognizer (like mouse grid or wake-up recognizer), or the recognizer model manager to have a model for us");
							}
							recognizer = await recognizerModelManager.CreateRecognitionService(recognizerModelManager.SelectedLiveRecognizerModel);
						}
					}
					catch (Exception ex)
					{
						logger.LogError(ex, "Failed to create a recognizer");
						// For local models the message shows the exception message, followed by
						// two line breaks and the missing file's name when it is a
						// FileNotFoundException; for online models only the model name is shown.
						if (recognizerModelManager.SelectedLiveRecognizerModel?.IsLocal ?? false)
						{
							string text = ex.Message;
							FileNotFoundException fileNotFoundException = ex as FileNotFoundException;
							if (fileNotFoundException != null)
							{
								text = text + Environment.NewLine + Environment.NewLine + fileNotFoundException.FileName;
							}
							MessageBox.Show(string.Format(Localize.Value<string>("LiveRecognition.CouldNotStartLocalRecognizer.Message"), recognizerModelManager.SelectedLiveRecognizerModel?.Name, text), Localize.Value<string>("LiveRecognition.CouldNotStartLocalRecognizer.Title"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
						}
						else
						{
							MessageBox.Show(string.Format(Localize.Value<string>("LiveRecognition.CouldNotStartOnlineRecognizer.Message"), recognizerModelManager.SelectedLiveRecognizerModel?.Name), Localize.Value<string>("LiveRecognition.CouldNotStartOnlineRecognizer.Title"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
						}
						return;
					}
					// Handlers are attached before RunAsync starts the recognizer and are detached
					// again in the finally block.
					recognizer.OnRecognition += Recognizer_OnRecognition;
					recognizer.PropertyChanged += Recognizer_PropertyChanged;
					currentRecognizer = recognizer;
					// Awaited until the recognizer's run completes; all cleanup in the finally
					// block waits for it.
					await recognizer.RunAsync(micProcessor, userInformation.SelectedMicrophone.FriendlyName, CancellationToken.None);
					Task task = microphoneCheckTask;
					await Task.WhenAll(task);
				}
				else
				{
					logger.LogInformation("Failed to start recognizer, the 'recognizerModelManager.SelectedLiveRecognizerModel' is not set");
				}
			}
		}
		finally
		{
			volumeMeterVM.Stop();
			if (recognizer != null)
			{
				recognizer.OnRecognition -= Recognizer_OnRecognition;
				recognizer.PropertyChanged -= Recognizer_PropertyChanged;
				recognizer.Dispose();
			}
			if (micProcessor != null)
			{
				micProcessor.Dispose();
			}
			// Cleared before IsRunning drops, so State then reports Offline instead of the
			// disposed recognizer's state.
			currentRecognizer = null;
			OnPropertyChanged("State");
			IsRunning = false;
		}
	}

	/// <summary>
	/// Forwards every recognizer property change under the same name, so bindings to State refresh.
	/// While Dictating, each notification bumps startCounter and starts a new queue loop that
	/// retires the previous one, and the volume meter runs; in any other state the partial text is
	/// cleared and the meter stops.
	/// </summary>
	private void Recognizer_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		OnPropertyChanged(e.PropertyName);
		if (currentRecognizer?.State == RecognizerState.Dictating)
		{
			startCounter++;
			Task.Run(async delegate
			{
				await HandleRecognitions();
			});
			volumeMeterVM.Start();
		}
		else
		{
			PartialRecognition = "";
			volumeMeterVM.Stop();
		}
	}

	/// <summary>
	/// Every result, partial or final, is queued for HandleRecognitions; final ones are also added
	/// to History when the recognizer has a model.
	/// </summary>
	private void Recognizer_OnRecognition(object? sender, RecognitionResult recognitionResult)
	{
		recognitionQueue.Enqueue(recognitionResult);
		if (currentRecognizer?.RecognizerModel != null && recognitionResult.Result.Final)
		{
			history.Add(new RecognitionHistoryItem(DateTimeOffset.Now, currentRecognizer.RecognizerModel, recognitionResult));
		}
	}

	/// <summary>
	/// Waits 10 ms, then force-stops the recognizer if the microphone is reported unavailable; if
	/// currentRecognizer is still unset at that point, nothing is stopped.
	/// </summary>
	private async Task CheckMicrophone()
	{
		await Task.Delay(10);
		if (!validateMicrophone.IsMicrophoneAvailable() && currentRecognizer != null)
		{
			volumeMeterVM.Stop();
			await currentRecognizer.ForceStopAsync(CancellationToken.None);
		}
	}

	/// <summary>
	/// Captures the generation at start. The loop polls every 20 ms while it is still the newest
	/// loop and the recognizer is Dictating or at Eos.
	/// </summary>
	private async Task HandleRecognitions()
	{
		int taskStartCounter = startCounter;
		while (taskStartCounter == startCounter && currentRecognizer != null && (currentRecognizer?.State == RecognizerState.Dictating || currentRecognizer?.State == RecognizerState.Eos))
		{
			if (recognitionQueue.TryDequeue(out var result))
			{
				HandleRecognition(result);
			}
			else
			{
				await Task.Delay(20);
			}
		}
		// The newest loop handles what is still queued, such as a final result that came just
		// before the recognizer turned Ready, so it isn't typed into the next session.
		while (taskStartCounter == startCounter && recognitionQueue.TryDequeue(out var result))
		{
			HandleRecognition(result);
		}
	}

	/// <summary>
	/// Uses only the first hypothesis and prefers its processed transcript over the raw one; First
	/// throws when the list is empty.
	/// </summary>
	private void HandleRecognition(RecognitionResult recognitionResult)
	{
		Hypothesis hypothesis = recognitionResult.Result.Hypotheses.First();
		string text = hypothesis.ProcessedTranscript ?? hypothesis.Transcript;
		if (recognitionResult.Result.Final)
		{
			PartialRecognition = "";
			logger.LogInformation("Utterance recognized: {@recognition}", text);
			ApplicationWindowInfo targetApplication = GetTargetApplication();
			// The parser receives the target window's application, which may be null, and the
			// command collections chosen by GetActiveSpeechCommands.
			SpeechActionResults = recognitionToActionParser.Parse(text, GetActiveSpeechCommands(), targetApplication);
			if (textTransferFasade.TextTransferType == TextTransferType.Clipboard)
			{
				recognitionToActionParser.OptimizeForClipboard(SpeechActionResults.Actions);
			}
			// A Return keypress is appended only when the setting is on, the last action is text
			// and the locked target is not single-line. For example, [Text] becomes [Text,
			// Keypress RETURN], while [Text, Keypress] is left as it is. The list is copied, so
			// SpeechActionResults keeps the parsed actions unchanged.
			bool shouldAddNewLine = this.userInformation.AutoAddNewLineAfterTextTransfer && SpeechActionResults.Actions.Count > 0 && SpeechActionResults.Actions[SpeechActionResults.Actions.Count - 1].Type == ActionType.Text;
			if (shouldAddNewLine && textFieldLock.IsSingleLineTarget)
			{
				shouldAddNewLine = false;
			}
			IReadOnlyList<BaseAction> actions = SpeechActionResults.Actions;
			if (shouldAddNewLine)
			{
				actions = new List<BaseAction>(SpeechActionResults.Actions)
				{
					new ActionKeypress
					{
						Key = VirtualKeyCode.RETURN
					}
				};
			}
			// The text field lock chooses how to deliver: the delegate sends through the injected
			// service and FallbackTransfer is its alternative. When TryTransfer returns false, the
			// actions go straight to the injected service.
			if (!textFieldLock.TryTransfer(actions, delegate(IReadOnlyList<BaseAction> actionsToExecute)
			{
				textTransferFasade.Transfer(actionsToExecute);
			}, FallbackTransfer))
			{
				textTransferFasade.Transfer(actions);
			}
		}
		else
		{
			PartialRecognition = text;
		}
	}

	/// <summary>
	/// Prefers the top window recorded by the text field lock and otherwise uses the foreground
	/// window; any failure is logged and yields null.
	/// </summary>
	private ApplicationWindowInfo? GetTargetApplication()
	{
		try
		{
			IntPtr? targetTopWindow = textFieldLock.TargetTopWindow;
			ApplicationWindowInfo applicationWindowInfo = WindowUtility.GetApplicationWindowInfo(targetTopWindow ?? WindowUtility.GetForegroundWindow());
			logger.LogDebug("Target application for speech commands: {@targetApplication}", applicationWindowInfo);
			return applicationWindowInfo;
		}
		catch (Exception ex)
		{
			logger.LogWarning(ex, "Failed to get the target application for speech commands");
			return null;
		}
	}

	/// <summary>
	/// The default value picks commands by the selected model's online recognizer type id, then by
	/// the model's own Id, then Guid.Empty when no model is selected. MouseGrid returns only the
	/// mouse grid commands, and any other value throws.
	/// </summary>
	private IReadOnlyCollection<SpeechCommandsCollection> GetActiveSpeechCommands()
	{
		LiveRecognitionSpeechCommands activeSpeechCommands = ActiveSpeechCommands;
		if (activeSpeechCommands == default(LiveRecognitionSpeechCommands))
		{
			Guid? recognizerTypeId = recognizerModelManager.SelectedLiveRecognizerModel?.OnlineRecognizer?.RecognizerTypeId;
			Guid guid;
			if (!recognizerTypeId.HasValue)
			{
				AvailableRecognizerModel? selectedLiveRecognizerModel = recognizerModelManager.SelectedLiveRecognizerModel;
				if (selectedLiveRecognizerModel == null)
				{
					guid = Guid.Empty;
				}
				else
				{
					guid = selectedLiveRecognizerModel.Id;
				}
			}
			else
			{
				guid = recognizerTypeId.GetValueOrDefault();
			}
			return recognitionToActionParser.SpeechCommands.GetSpeechCommands(guid);
		}
		switch (activeSpeechCommands)
		{
		default:
			throw new NotSupportedException($"Unsupported Speech commands type: {ActiveSpeechCommands}");
		case LiveRecognitionSpeechCommands.MouseGrid:
			return new SpeechCommandsCollection[1]
			{
				new SpeechCommandsCollection(recognitionToActionParser.SpeechCommands.MouseGridCommands, "Mouse grid")
			};
		}
	}

	/// <summary>
	/// Uses ForceTextTransferService when set, first giving it the injected service's transfer
	/// type; a failed TryTransfer throws LockedTextFieldTransferException.
	/// </summary>
	private void FallbackTransfer(IReadOnlyList<BaseAction> actions)
	{
		ITextTransferService textTransferService = ForceTextTransferService;
		if (textTransferService != null)
		{
			textTransferService.TextTransferType = textTransferFasade.TextTransferType;
		}
		if (!(textTransferService ?? textTransferFasade).TryTransfer(actions))
		{
			throw new LockedTextFieldTransferException();
		}
	}

	/// <summary>
	/// Only starts a background force stop, so the session may still be running when Dispose
	/// returns.
	/// </summary>
	public void Dispose()
	{
		ForceStop();
	}
}
