/*
 * Builds the application's dependency injection container by registering each service, view model,
 * command and HTTP client on a ServiceCollection and returning that same collection. Most services
 * are singletons, so one instance is created on first resolve and shared. Several concrete classes
 * are also exposed through interfaces that resolve back to the same instance. The HTTP clients to
 * the master server, dictionary backend and local workers get their base addresses from settings
 * objects when each client is created. The WebSocket factory is chosen once, from the running
 * Windows version.
 */
using Mibevex.AudioIn.UI;
using Mibevex.DictionaryBackend.ApiClient;
using Mibevex.Master.ApiClient;
using Mibevex.Sun.CrashReport;
using Mibevex.Sun.CrashReport.Logic;
using Mibevex.Sun.Shared.Interface;
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.Model;
using Mibevex.Sun.TextBoxReader;
using Mibevex.Sun.TextBoxReader.IAccessible2;
using Mibevex.Sun.TextBoxReader.LockedTextField;
using Mibevex.Sun.TextBoxReader.Tsf;
using Mibevex.Sun.TextBoxReader.UiAutomation;
using Mibevex.SunWin.Logic.AutomaticBehavior;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Command.MouseGrid;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.LocalInference;
using Mibevex.SunWin.Logic.LocalInference.Kaldi;
using Mibevex.SunWin.Logic.LocalInference.Wav2vec;
using Mibevex.SunWin.Logic.LocalService;
using Mibevex.SunWin.Logic.NetCoreWebsocket;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Logic.OnlineService.Login;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.SunWin.Logic.Service.TextFieldLock;
using Mibevex.SunWin.Logic.Service.TextTransfer;
using Mibevex.SunWin.Logic.ViewModel;
using Mibevex.SunWin.Model;
using Mibevex.SunWin.View;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Net.Http;

namespace Mibevex.SunWin.Init;

static class ConfigDependencyInjection
{

	/// <summary>
	/// Adds every registration to the given collection and returns it. Registration only records
	/// how to build each service, except for the IAccessible2 proxy files, which are built during
	/// this call from the application information.
	/// </summary>
	public static ServiceCollection SetupServiceProvider(ServiceCollection services,
		ApplicationInformation applicationInformation)
	{
		services.AddSingleton<LocalClient>();
		services.AddSingleton<OnlineClient>();

		services.AddSingleton<ILoginService, LoginService>();
		services.AddSingleton<ILogoutService, LogoutService>();

		//Auto Update
		services.AddSingleton<IWindowsClientUpdateServer, WindowsClientUpdateServer>();
		services.AddSingleton<IInstallUpdate, InstallUpdate>();
		services.AddSingleton<IUpdateAvailableUserInterface, UpdateAvailableUserInterface>();
		services.AddSingleton<AutoUpdate>();
		services.AddSingleton<ClientVersionValidator>();


		services.AddSingleton<CrashReportQueueController>();

		// A factory lambda is used because the factory's concrete type depends on the operating
		// system version, which is checked when the singleton is first resolved.
		services.AddSingleton<IClientWebSocketFactory>(s => GetClientWebSocketFactory(
			s.GetRequiredService<ILogger<ClientWebSocketHandler>>(),
			s.GetRequiredService<ILogger<WebSocketReceiver>>(),
			s.GetRequiredService<ILogger<NetCoreClientWebSocketHandler>>()));

		services.AddSingleton<SpeechRecognizerSocketMonitor>();
		services.AddSingleton<ISpeechRecognizerSocketFactory, SpeechRecognizerSocketFactory>();

		// The concrete singleton is registered first so the interface registration below can
		// return that same object, keeping callers of either type on one shared token state.
		services.AddSingleton<ManualAuthenticationTokenService>();
		services.AddSingleton<IAuthenticationTokenService, ManualAuthenticationTokenService>(s =>
			s.GetRequiredService<ManualAuthenticationTokenService>());

		services.AddSingleton<IMasterClientFactory, MasterClientFactory>();

		// Transient, so every resolve asks the factory for a new authenticated client instead of
		// caching one.
		services.AddTransient<IMasterClient>(s => s.GetRequiredService<IMasterClientFactory>().CreateAuthenticated());

		// With manual certificate options, the handler does not pick client certificates from the
		// store by itself, so any certificate has to be supplied explicitly.
		services.AddHttpClient("Master", ConfigureMasterClient)
			.ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
			{
				ClientCertificateOptions = ClientCertificateOption.Manual
			});

		// Shares the base address setup with "Master" but keeps the default handler.
		services.AddHttpClient("AnonymousMaster", ConfigureMasterClient);

		// Redirects are not followed, so a 3xx response comes back to the caller as it is.
		services.AddHttpClient("TokenValidationMaster", ConfigureMasterClient)
			.ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
			{
				AllowAutoRedirect = false
			});


		services.AddHttpClient<IDictionaryBackendClient, DictionaryBackendClient>(
			(s, c) => { c.BaseAddress = new Uri(s.GetRequiredService<DictionaryBackendConnection>().Url.TrimEnd('/') + "/"); })
			.ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
			{
				ClientCertificateOptions = ClientCertificateOption.Manual
			});

		// Named client with default settings; the worker factory below can request it by this
		// name.
		services.AddHttpClient("Wav2vecWorker");
		services.AddSingleton<IWav2vecWorkerClientFactory, Wav2vecWorkerClientFactory>();

		services.AddHttpClient("KaldiWorker");
		// Two implementations share this interface. Resolving IEnumerable<ILocalWorkerDefinition>
		// yields both in this order, while a single resolve yields the last one,
		// KaldiWorkerDefinition.
		services.AddSingleton<ILocalWorkerDefinition, Wav2vecWorkerDefinition>();
		services.AddSingleton<ILocalWorkerDefinition, KaldiWorkerDefinition>();
		services.AddSingleton<LocalInferenceManager>();
		services.AddSingleton<ILocalInferenceUserInterface, LocalInferenceUserInterface>();

		// TextBoxReader
		services.AddSingleton<TsfAgentFiles>();
		// ActivatorUtilities fills the constructor from the provider, so the host is built on
		// first resolve like the other singletons.
		services.AddSingleton<TsfAgentHost>(s => ActivatorUtilities.CreateInstance<TsfAgentHost>(s));
		services.AddSingleton<TsfTextReader>();
		// Forwards to the TextReaderController singleton, so this and the later ITextBoxReader
		// registration return the same object.
		services.AddSingleton<ITextBoxReader>(s => s.GetRequiredService<TextReaderController>());
		// Passing an instance, not a factory, runs SetupProxyFiles right away during registration.
		services.AddSingleton<IAccessible2ProxyFiles>(ConfigIAccessible2.SetupProxyFiles(applicationInformation));
		// The controller is built through ConfigIAccessible2 and combines the proxy files with the
		// TSF reader, so its dependencies are resolved before it is constructed.
		services.AddSingleton<TextReaderController>(s => ConfigIAccessible2.SetupIAccessible2(
			s.GetRequiredService<IAccessible2ProxyFiles>(),
			s.GetRequiredService<ILogger<TextReaderController>>(),
			s.GetRequiredService<TsfTextReader>()));
		services.AddSingleton<ITextBoxReader>(s => s.GetRequiredService<TextReaderController>());
		// Registers the plain IHttpClientFactory for services that ask for unnamed clients.
		services.AddHttpClient();

		services.AddSingleton<RecognizerModelManager>();
		services.AddSingleton<ReportCrash>();

		services.AddSingleton<RecognizeFromFile>();
		services.AddSingleton<FolderCleanup>();
		services.AddSingleton<StartOnWindowsBoot>();
		services.AddSingleton<ICaretXYPositionReader, CaretXYPositionReader>();

		services.AddSingleton<DictationBoxWindowController>();
		// The interface and the controller share one instance, so window state set through either
		// is seen by both.
		services.AddSingleton<IDictationBoxWindow>(s => s.GetRequiredService<DictationBoxWindowController>());
		services.AddSingleton<SettingsWindowController>();
		services.AddSingleton<ISettingsWindow>(s => s.GetRequiredService<SettingsWindowController>());

		services.AddSingleton<UrlFactory>();
		services.AddSingleton<ValidateMicrophone>();

		services.AddSingleton<UserService>();
		services.AddSingleton<IPrepareTextForInsertion, PrepareTextForInsertion>();
		services.AddSingleton<HotKeysHandler>();

		services.AddSingleton<VolumeMeterVM>();

		services.AddSingleton<RecognitionToActionParser>();
		services.AddSingleton<MouseGridController>();

		// The anonymous master client is created once here and kept for the sender's lifetime,
		// because the sender is a singleton.
		services.AddSingleton<CrashReportSender>(s => new CrashReportSender(
			s.GetRequiredService<IMasterClientFactory>().CreateAnonymous(),
			s.GetRequiredService<ILogger<CrashReportSender>>()));
		services.AddSingleton<SpeechCommandsLoader>();

		services.AddSingleton<IInstallationType, InstallationType>();

		services.AddSingleton<DictationBoxViewModel>();
		services.AddSingleton<IDictationBox>(s => s.GetRequiredService<DictationBoxViewModel>());

		services.AddSingleton<ITextTransferService, TextTransferService>();

		// The factory is given the same TextReaderController used for text reading, so locked
		// fields read text through that shared instance.
		services.AddSingleton<ILockedTextFieldFactory>(s =>
			new LockedTextFieldFactory(s.GetRequiredService<TextReaderController>()));
		services.AddSingleton<IFocusSwitchFallback, FocusSwitchFallback>();
		services.AddSingleton<ILockNotifier, LazyLockNotifier>();
		services.AddSingleton<TextFieldLockService>();
		services.AddSingleton<LiveRecognition>();
		services.AddSingleton<WakeUpWordRecognizer>();

		services.AddSingleton<UIAutomationFocusChanged>();
		services.AddSingleton<DedicatedApplicationTransfer>();

		services.AddSingleton<SpeechCommandsService>();

		// Transient, so each recognition from a memory stream gets its own instance.
		services.AddTransient<RecognizeFromMemoryStream>();
		services.AddSingleton<StopRecognizerCommand>();
		services.AddSingleton<OpenMicrophoneCheckCommand>();
		services.AddSingleton<MinimizeWindowCommand>();
		services.AddSingleton<MinimizeSpeechbarCommand>();
		services.AddSingleton<RestoreSpeechbarCommand>();
		services.AddSingleton<CloseDictationBoxCommand>();
		services.AddSingleton<ExportAudioFileRecognitionToCsvCommand>();
		services.AddSingleton<ExportAudioFileRecognitionToSrtCommand>();
		services.AddSingleton<ExportAudioFileRecognitionToTextCommand>();
		services.AddSingleton<ExportAudioFileRecognitionToVttCommand>();
		services.AddSingleton<ExportAudioFileRecognitionToClipboardCommand>();
		services.AddSingleton<CheckServerConnectionCommand>();
		services.AddSingleton<HelpCommand>();
		services.AddSingleton<LoginCommand>();
		services.AddSingleton<LogoutCommand>();
		services.AddSingleton<RecognizeFromFileCommand>();
		services.AddSingleton<StopRecognizeFromFileCommand>();
		services.AddSingleton<OpenSettingsCommand>();
		services.AddSingleton<TransferTextCommand>();
		services.AddSingleton<StartRecognizerCommand>();
		services.AddSingleton<UpdateAvailableRecognizersCommand>();
		services.AddSingleton<InstallOfflineRecognizerModelCommand>();

		services.AddSingleton<ShowMouseGridCommand>();
		services.AddSingleton<CloseMouseGridCommand>();

		services.AddSingleton<ToggleBoldCommand>();
		services.AddSingleton<ToggleItalicCommand>();
		services.AddSingleton<OpenPrivacyPolicyCommand>();
		services.AddSingleton<SpeechCommandsAdministrationViewModel>();

		// The mouse grid selection and click commands are transient, so each resolve gets a new
		// command object.
		services.AddTransient<SelectMouseGridNumberCommand>();
		services.AddTransient<ClickOnMouseGridCommand>();
		services.AddTransient<UndoSelectionMouseGridCommand>();

		// The text navigation, selection, deletion and lock commands below are also transient and
		// created anew on each resolve.
		services.AddTransient<MoveToEndOfParagraphCommand>();
		services.AddTransient<MoveToEndOfSentenceCommand>();
		services.AddTransient<MoveToStartOfNextParagraphCommand>();
		services.AddTransient<MoveToStartOfNextSentenceCommand>();
		services.AddTransient<MoveToStartOfParagraphCommand>();
		services.AddTransient<MoveToStartOfPreviousParagraphCommand>();
		services.AddTransient<MoveToStartOfPreviousSentenceCommand>();
		services.AddTransient<MoveToStartOfSentenceCommand>();
		services.AddTransient<SelectParagraphCommand>();
		services.AddTransient<SelectSentenceCommand>();
		services.AddTransient<DeleteNextParagraphCommand>();
		services.AddTransient<DeleteNextSentenceCommand>();
		services.AddTransient<DeleteParagraphCommand>();
		services.AddTransient<DeletePreviousParagrahCommand>();
		services.AddTransient<DeletePreviousSentenceCommand>();
		services.AddTransient<DeleteSentenceCommand>();
		services.AddTransient<LockRecognitionsToWindowCommand>();
		services.AddTransient<UnlockRecognitionsToWindowCommand>();

		// These behavior singletons are created only when something first resolves them.
		services.AddSingleton<SettingsSaver>();
		services.AddSingleton<ClearDictationBoxOnClose>();
		services.AddSingleton<DisconnectOnConnectionSettingsChange>();
		services.AddSingleton<StartRecognizerOnMouseGridClose>();
		services.AddSingleton<HandleWakeUpWordEvents>();

		services.AddSingleton<ShortcutAdministrationViewModel>();
		services.AddSingleton<DebugEditTextControlSupportViewModel>();
		services.AddSingleton<TextTransferViewModel>();
		services.AddSingleton<AboutViewModel>();
		services.AddSingleton<UserViewModel>();
		services.AddSingleton<RecognizeFromAudioFileViewModel>();
		services.AddSingleton<AcousticPronunciationViewModel>();
		services.AddSingleton<SettingsWindowViewModel>();
		services.AddSingleton<SpeechbarViewModel>();
		services.AddSingleton<RecognitionUtteranceHistoryViewModel>();
		services.AddSingleton<SpeechRecognizerSocketStatisticsViewModel>();
		services.AddSingleton<LocalInferenceViewModel>();
		services.AddSingleton<ReportWordViewModel>();

		return services;
	}

	/// <summary>
	/// Shared by the three master clients, so they all point to the same server. The base address
	/// is the HTTP URL for an empty path with "/" appended, so relative request paths are added
	/// after it.
	/// </summary>
	private static void ConfigureMasterClient(IServiceProvider serviceProvider, HttpClient client)
	{
		var connection = serviceProvider.GetRequiredService<ConnectionSettings>();
		client.BaseAddress = new Uri(connection.GetHttpUrl("") + "/");
	}

	/// <summary>
	/// Returns ClientWebSocketFactory on Windows NT 6.2 and later, including version 10, and
	/// NetCoreClientWebSocketFactory otherwise. Both factories receive the WebSocketReceiver
	/// logger.
	/// </summary>
	private static IClientWebSocketFactory GetClientWebSocketFactory(
		ILogger<ClientWebSocketHandler> clientSocketLogger,
		ILogger<WebSocketReceiver> logger,
		ILogger<NetCoreClientWebSocketHandler> webSocketHandlerLogger)
	{
		var operatingSystem = Environment.OSVersion;
		var version = operatingSystem.Version;

		// Stays false for any platform other than Win32NT and for versions no case below matches,
		// which selects the NetCore factory.
		var useClientWebSocketFactory = false;

		if (operatingSystem.Platform == PlatformID.Win32NT)
		{
			// For example, a reported 6.1 matches the first case and keeps the NetCore factory,
			// while 10.0 selects ClientWebSocketFactory.
			switch (version.Major)
			{
				// Windows Vista or Windows 7
				case 6 when version.Minor == 0 || version.Minor == 1:
					break;

				// Windows 8 or Windows Server 2012
				case 6 when version.Minor == 2:
					useClientWebSocketFactory = true;
					break;

				// Windows 8.1 or Windows Server 2012 R2
				case 6:
					useClientWebSocketFactory = true;
					break;

				// Windows 10 or Windows Server 2016, 2019
				case 10:
					useClientWebSocketFactory = true;
					break;

				// Major versions other than 6 and 10 keep the default of false.
				default:
					break;
			}
		}

		return useClientWebSocketFactory
			? new ClientWebSocketFactory(clientSocketLogger, logger)
			: new NetCoreClientWebSocketFactory(webSocketHandlerLogger, logger);
	}
}
