/*
 * Builds and wires the whole client at launch. It derives the install, per-user data and log
 * paths, sets up configuration and Serilog, and assembles a dependency-injection container in two
 * passes: the first only supplies a logger for settings setup, and the second is built after
 * settings and the application services are registered. Objects created outside the container,
 * such as the crash handler and a text transfer service shared by live recognition and the
 * transfer command, are then connected through properties, and the speechbar is bound on the UI
 * thread. Closing the speechbar runs TryStopServices, which can cancel the close. Startup then
 * either prepares local models and commands for offline mode or checks the server connection.
 */
using Mibevex.AudioIn.UI;
using Mibevex.Sun.CrashReport;
using Mibevex.Sun.CrashReport.Logic;
using Mibevex.Sun.CrashReport.Model;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Init;
using Mibevex.SunWin.Logic.AutomaticBehavior;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.LocalInference;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.SunWin.Logic.Service.TextFieldLock;
using Mibevex.SunWin.Logic.Service.TextTransfer;
using Mibevex.SunWin.Logic.ViewModel;
using Mibevex.SunWin.Model;
using Mibevex.SunWin.View;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using WPFLocalizeExtension.Engine;
using File = System.IO.File;

namespace Mibevex.SunWin
{
    public class Startup
    {
        /// <summary>
        /// Speechbar and crashHandler are created before the container exists, so they are
        /// registered as ready instances and filled in later through properties; the Dispatcher
        /// calls below indicate this may run off the UI thread.
        /// </summary>
        public static async Task Start(string[] args, Speechbar speechbar, UnhandledExceptionsHandler crashHandler)
        {
            string exeFile = Assembly.GetExecutingAssembly().Location;
            // GetDirectoryName can return null, which becomes an empty string here so the path
            // combinations below still work.
            string directory = System.IO.Path.GetDirectoryName(exeFile) ?? "";
            // When running through a .dll entry assembly, the path is rewritten to the sibling
            // executable, e.g. "C:\App\Sun.dll" loses its last three characters and becomes
            // "C:\App\Sun.exe"; the check is case-sensitive, so ".DLL" is left unchanged.
            if (exeFile.EndsWith(".dll"))
            {
                exeFile = exeFile.Substring(0, exeFile.Length - 3) + "exe";
            }
            // Per-user data lives under LocalApplicationData, while shipped files (Models,
            // Commands.json) are resolved against the install directory below.
            string dataDirectory = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Mibevex SUN");
            string workfolder = System.IO.Path.Combine(dataDirectory, "App data");

            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            // Each start gets its own log file, named by local time down to milliseconds, so two
            // starts in the same second still write to different files.
            string logFile = System.IO.Path.Combine(dataDirectory, "Log", $"log-{DateTime.Now:yyyy-MM-dd-HH-mm-ss-fff}.txt");

            string applicationName = Assembly.GetExecutingAssembly().GetName().Name;

            ApplicationInformation applicationInformation = new ApplicationInformation
            {
                ApplicationName = applicationName,
                ExeFile = exeFile,
                Version = version,
                Workfolder = workfolder,
                ExeDirectory = directory,
                OfflineSpeechCommandsFile = System.IO.Path.Combine(workfolder, "offline_speech_commands.json"),
                PersonalRecognizerModelsFolder = System.IO.Path.Combine(workfolder, "Models"),
                RecognizerModelsFolder = System.IO.Path.Combine(directory, "Models"),
                LocalInferenceFolder = System.IO.Path.Combine(workfolder, "LocalInference"),
                IAccessible2ProxyFolder = System.IO.Path.Combine(workfolder, "IAccessible2Proxy"),
                MachineName = Environment.MachineName,
                MachineUserName = Environment.UserName,
                UserSettingsFile = System.IO.Path.Combine(workfolder, "Settings.json"),
                CommandsFile = System.IO.Path.Combine(directory, "Commands.json"),
            };

            // The log folder is listed here as well so crash reports can locate it and the current
            // log file.
            CrashReportPaths crashReportPaths = new CrashReportPaths
            {
                HistoryFolder = System.IO.Path.Combine(workfolder, "CrashReports", "History"),
                SendQueueFolder = System.IO.Path.Combine(workfolder, "CrashReports", "Queue"),
                LogFolder = System.IO.Path.Combine(dataDirectory, "Log"),
                LogFile = logFile,
            };
            // Files in the log, crash history and local inference log folders are subject to a
            // 31-day age limit, matching every file name; FolderCleanup.Clean is called further
            // down.
            FolderCleanupConfiguration logCleanupConfiguration = new FolderCleanupConfiguration
            {
                Enable = true,
                Folders = 
                [
                    crashReportPaths.LogFolder,
                    crashReportPaths.HistoryFolder,
                    LocalInferenceManager.GetLogsFolder(applicationInformation.LocalInferenceFolder)
                ],
                MaxAge = TimeSpan.FromDays(31),
                SearchPattern = "*"
            };

            // The configuration is built from the command-line arguments and registered first,
            // since the logger and settings setup both read it.
            IConfigurationRoot configuration = ConfigConfigurations.SetupConfiguration(args);

            ServiceCollection serviceCollection = new ServiceCollection();
            serviceCollection.AddSingleton<IConfiguration>(configuration);
            serviceCollection.AddSingleton(speechbar);
            serviceCollection.AddSingleton(crashHandler);
            serviceCollection.AddSingleton(applicationInformation);
            serviceCollection.AddSingleton(crashReportPaths);
            serviceCollection.AddSingleton(logCleanupConfiguration);
            serviceCollection.AddSingleton<PeriodicallyUpdateAvailableModels>();
            serviceCollection.AddSingleton<UpdateAvailableModelsWhenRecognizerStops>();
            serviceCollection.AddSingleton<PhilipsSpeechMikeHotKeyListener>();
            serviceCollection.AddSingleton<OlympusHotKeyListener>();
            serviceCollection.AddSingleton<GrundigHotKeyListener>();

            // The Serilog logger is created once and shared by the static Log.Logger and the
            // Microsoft logging pipeline; with dispose: true, the logger provider disposes it when
            // the provider itself is disposed.
            Serilog.Core.Logger serilogLogger = ConfigLogger.SetupLogger(configuration, logFile);
            // Log.CloseAndFlush in UnhandledExceptionsHandler releases the log file through this.
            Log.Logger = serilogLogger;
            serviceCollection.AddLogging(builder => { builder.AddSerilog(serilogLogger, dispose: true);});

            // This first provider exists only to supply a logger before settings are set up; its
            // logger remains in use for the rest of Start.
            IServiceProvider serviceProvider = serviceCollection.BuildServiceProvider();
            var logger = serviceProvider.GetRequiredService<ILogger<Startup>>();
            logger.LogInformation("----- Mibevex SUN - Windows Client -----");
            logger.LogInformation($"Version: {applicationInformation.Version}");
            // The @ in the message template tells Serilog to log the object's properties rather
            // than its ToString result.
            logger.LogInformation("Application information: {@applicationInformation}", applicationInformation);

            // Settings setup receives the service collection, so it runs before the final provider
            // is built below.
            ConfigApplicationSettings.SetupSettings(configuration, applicationInformation, serviceCollection, logger);

            serviceCollection = ConfigDependencyInjection.SetupServiceProvider(serviceCollection, applicationInformation);

            // Only this second provider, built after all registrations, is used to resolve
            // application services from here on.
            serviceProvider = serviceCollection.BuildServiceProvider();

            // Until these properties are assigned, the crash handler has no reporter, user
            // information or logger from the container.
            crashHandler.ApplicationInformation = serviceProvider.GetRequiredService<ApplicationInformation>();
            crashHandler.Reporter = serviceProvider.GetRequiredService<ReportCrash>();
            crashHandler.UserInformation = serviceProvider.GetRequiredService<UserInformation>();
            crashHandler.Logger = serviceProvider.GetRequiredService<ILogger<UnhandledExceptionsHandler>>();
            crashHandler.InformationClient = serviceProvider.GetRequiredService<OnlineClient>();

            // When the user has no display language set, "da-DK" is used.
            Mibevex.Sun.CrashReport.Startup.SetupLocalization(serviceProvider.GetRequiredService<UserInformation>().DisplayLanguage ?? "da-DK");
            Logic.Service.Localize.Value<string>("UserView.UserName");
            logger.LogInformation($"Using language: {LocalizeDictionary.Instance.Culture}");

            // The controller and view model are resolved separately and linked through a property
            // instead of a constructor.
            DictationBoxWindowController dictationBoxWindowController = serviceProvider.GetRequiredService<DictationBoxWindowController>();
            DictationBoxViewModel dictationBoxViewModel = serviceProvider.GetRequiredService<DictationBoxViewModel>();
            dictationBoxWindowController.ViewModel = dictationBoxViewModel;

            OpenMicrophoneCheckCommand openMicrophoneCheckCommand = serviceProvider.GetRequiredService<OpenMicrophoneCheckCommand>();
            StopRecognizerCommand stopRecognizerCommand = serviceProvider.GetRequiredService<StopRecognizerCommand>();
            openMicrophoneCheckCommand.StopRecognizerCommand = stopRecognizerCommand;

            // The text transfer service is built by hand rather than taken from the container, so
            // it can be configured never to show the dictation box and not to take its focus; the
            // same instance is handed to live recognition and to the transfer command.
            ITextTransferService textTransferService = new TextTransferService(
                serviceProvider.GetRequiredService<Sun.TextBoxReader.ITextBoxReader>(),
                serviceProvider.GetRequiredService<IPrepareTextForInsertion>(),
                serviceProvider.GetRequiredService<IDictationBox>(),
                serviceProvider.GetRequiredService<DedicatedApplicationTransfer>(),
                serviceProvider.GetRequiredService<StoredUserSettings>(),
                serviceProvider.GetRequiredService<ILoggerFactory>())
            {
                DictationBoxBehavior = DictationBoxBehavior.NeverShow,
                TakesDictationBoxFocus = false
            };
            serviceProvider.GetRequiredService<LiveRecognition>().ForceTextTransferService = textTransferService;

            TransferTextCommand transferTextCommand = new TransferTextCommand(
                textTransferService,
                serviceProvider.GetRequiredService<IDictationBoxWindow>(),
                serviceProvider.GetRequiredService<IDictationBox>(),
                serviceProvider.GetRequiredService<TextFieldLockService>());
            dictationBoxViewModel.TransferTextCommand = transferTextCommand;
            serviceProvider.GetRequiredService<SpeechCommandsLoader>().ForceTransferTextCommand = transferTextCommand;

            // Built-in speech commands are set up in both modes; the offline commands file is
            // loaded further down only in offline mode.
            SpeechCommandsService speechCommandsService = serviceProvider.GetRequiredService<SpeechCommandsService>();
            speechCommandsService.InitializeBuiltInSpeechCommands();

            serviceProvider.GetRequiredService<FolderCleanup>().Clean();

            // A failed scan is logged and startup continues without it.
            try
            {
                serviceProvider.GetRequiredService<LocalInferenceManager>().ScanInstallations();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to scan for installed local inference workers");
            }

            // These services are resolved only so that they get constructed; the returned
            // instances are discarded, so anything they set up happens at creation.
            serviceProvider.GetRequiredService<SettingsSaver>();
            serviceProvider.GetRequiredService<ClearDictationBoxOnClose>();
            serviceProvider.GetRequiredService<DisconnectOnConnectionSettingsChange>();
            serviceProvider.GetRequiredService<StartRecognizerOnMouseGridClose>();
            serviceProvider.GetRequiredService<HandleWakeUpWordEvents>();
            serviceProvider.GetRequiredService<Sun.TextBoxReader.UiAutomation.UIAutomationFocusChanged>();
            serviceProvider.GetRequiredService<PeriodicallyUpdateAvailableModels>();
            serviceProvider.GetRequiredService<UpdateAvailableModelsWhenRecognizerStops>();

            TextFieldLockService textFieldLockService = serviceProvider.GetRequiredService<TextFieldLockService>();
            // Exceptions are caught inside the handler so that a failing toggle is logged and does
            // not escape from the hot key event.
            serviceProvider.GetRequiredService<HotKeysHandler>().OnToggleTextFieldLock += (s, e) =>
            {
                try
                {
                    textFieldLockService.Toggle();
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Toggling the text field lock failed");
                }
            };

            SpeechbarViewModel floatingToolbarViewModel = serviceProvider.GetRequiredService<SpeechbarViewModel>();
            // WPF objects must be touched on their owning thread, so the DataContext is set
            // through the dispatcher; Invoke blocks until it is done.
            Application.Current.Dispatcher.Invoke(() => speechbar.DataContext = floatingToolbarViewModel);

            /******* End of UI thread dependent services *******/
            bool closedDuringStartup = false;
            // Checking IsClosed and subscribing to Closing happen in one UI-thread callback, so
            // the window cannot close between the check and the subscription.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (speechbar.IsClosed)
                {
                    // User clicked the X icon to close the window while we was loading above services and data
                    // Jump out here
                    logger.LogInformation($"Speechbar window have been closed doing startup, will close the application");
                    closedDuringStartup = true;

                    // The result is not checked here, because the window is already closed and
                    // there is no close left to cancel.
                    TryStopServices(serviceProvider, floatingToolbarViewModel);
                }
                else
                {
                    // Hook up the close handler to the Speechbar
                    speechbar.Closing += (s, e) =>
                    {
                        logger.LogInformation("Speechbar window is closing");
                        if (!TryStopServices(serviceProvider, floatingToolbarViewModel))
                        {
                            // Cancelling keeps the speechbar open when TryStopServices declined to
                            // stop, so the services stay alive with a visible window.
                            e.Cancel = true;
                        }
                    };
                }
            });

            // The flag was written inside the synchronous Invoke, so its value is already final
            // here.
            if (closedDuringStartup)
            {
                // jump out of startup
                return;
            }

            serviceProvider.GetRequiredService<ClientVersionValidator>().OnInstallingUpdate += (s, e) =>
            {
                // Closing the speechbar here raises the Closing handler above, which stops the
                // services or cancels the close.
                Application.Current.Dispatcher.Invoke(() => speechbar.Close());
            };

            // In offline mode, the models, crash queue and commands are handled locally; otherwise
            // a server connection check is started instead.
            if (serviceProvider.GetRequiredService<UserInformation>().OfflineMode)
            {
                var recognizerModelManager = serviceProvider.GetRequiredService<RecognizerModelManager>();
                // This update is not wrapped in a try block, so an exception from it ends Start,
                // while the steps after it each catch and log their own failures.
                await recognizerModelManager.UpdateAvailableModels();
                try
                {
                    await recognizerModelManager.LoadFactoriesFor([recognizerModelManager.SelectedLiveRecognizerModel]);
                }
                catch (Exception ex)
                {
                    // The selected model may be null, so every field is read with ?. and the
                    // warning still gets written.
                    logger.LogWarning(ex, $"Failed to pre-load local model: " +
                        $"Id: {recognizerModelManager.SelectedLiveRecognizerModel?.Id}, " +
                        $"Name: {recognizerModelManager.SelectedLiveRecognizerModel?.Name}, " +
                        $"Description: {recognizerModelManager.SelectedLiveRecognizerModel?.Description}, " +
                        $"Folder: '{recognizerModelManager.SelectedLiveRecognizerModel?.LocalRecognizer?.Folder}'");
                }
                try
                {
                    await serviceProvider.GetRequiredService<CrashReportQueueController>().SendQueue();
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Failed to send crash reports to the server");
                }

                speechCommandsService.LoadOfflineSpeechCommandsFile();
            }
            else
            {
                serviceProvider.GetRequiredService<CheckServerConnectionCommand>().Execute(null);
            }

            await Task.Delay(1); // To release any sync hooks on entry point (RunAsSTA)... if any exist
        }

        /// <summary>
        /// TryStopServices() will only stop the services if the settings window controller can be disposed
        /// If it cannot be disposed: return false
        /// Otherwise all services are disposed and true is returned
        /// </summary>
        private static bool TryStopServices(IServiceProvider serviceProvider, SpeechbarViewModel floatingToolbarViewModel)
        {
            // The settings window controller decides whether shutdown may proceed; if it refuses,
            // nothing is disposed and false is returned.
            if (!serviceProvider.GetRequiredService<SettingsWindowController>().TryDispose())
            {
                return false;
            }
            serviceProvider.GetRequiredService<SettingsWindowController>().Dispose();

            serviceProvider.GetRequiredService<PhilipsSpeechMikeHotKeyListener>().Dispose();
            serviceProvider.GetRequiredService<OlympusHotKeyListener>().Dispose();
            serviceProvider.GetRequiredService<GrundigHotKeyListener>().Dispose();
            serviceProvider.GetRequiredService<WakeUpWordRecognizer>().Dispose();
            serviceProvider.GetRequiredService<LiveRecognition>().Dispose();
            serviceProvider.GetRequiredService<TextFieldLockService>().Dispose();
            serviceProvider.GetRequiredService<SettingsWindowViewModel>().Dispose();
            serviceProvider.GetRequiredService<OpenMicrophoneCheckCommand>().Dispose();
            serviceProvider.GetRequiredService<OpenPrivacyPolicyCommand>().Dispose();
            floatingToolbarViewModel.Dispose();
            serviceProvider.GetRequiredService<DictationBoxWindowController>().Dispose();
            serviceProvider.GetRequiredService<RecognizeFromAudioFileViewModel>().Dispose();
            serviceProvider.GetRequiredService<AcousticPronunciationViewModel>().Dispose();
            serviceProvider.GetRequiredService<UserViewModel>().Dispose();
            // The volume meter view model is stopped rather than disposed.
            serviceProvider.GetRequiredService<VolumeMeterVM>().Stop();
            serviceProvider.GetRequiredService<Sun.TextBoxReader.TextReaderController>().Dispose();
            serviceProvider.GetRequiredService<RecognizerModelManager>().Dispose();
            serviceProvider.GetRequiredService<MouseGridController>().Dispose();
            serviceProvider.GetRequiredService<IUpdateAvailableUserInterface>().Dispose();
            serviceProvider.GetRequiredService<Sun.TextBoxReader.UiAutomation.UIAutomationFocusChanged>().Dispose();
            serviceProvider.GetRequiredService<LocalInferenceViewModel>().Dispose();
            serviceProvider.GetRequiredService<LocalInferenceManager>().Dispose();

            return true;
        }
    }
}
