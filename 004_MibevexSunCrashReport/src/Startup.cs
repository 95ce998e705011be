/*
 * Boots the crash reporter window. Start derives the local app-data folders and reads the
 * configuration from JSON files and the command line. It builds a Serilog logger that writes to a
 * timestamped crash log, applies the configured culture and resolves the crash report file. The
 * file comes from the first argument or, failing that, from a file dialog. Only when a file is
 * found does it create the HTTP clients, sender, queue controller and view model, then show the
 * main window. Without a file, the user is warned and the application shuts down before any client
 * is built.
 */
using Mibevex.Master.ApiClient;
using Mibevex.Sun.CrashReport.Logic;
using Mibevex.Sun.CrashReport.Model;
using Mibevex.Sun.CrashReport.View;
using Mibevex.Sun.Shared.Model;
using Microsoft.Extensions.Configuration;
using Serilog;
using Serilog.Extensions.Logging;
using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows;
using WPFLocalizeExtension.Engine;
using Microsoft.Extensions.Logging;

namespace Mibevex.Sun.CrashReport;

public class Startup
{

    public void Start(StartupEventArgs e)
    {
        // Every path below hangs off the per-user local application data folder.
        var baseFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Mibevex Sun");
        
        // Having things in ApplicationData in order to simplify permissions
        var applicationDataFolder = Path.Combine(baseFolder, "App data");
        
        // Having CrashReport logs in a different folder because Sun has been hardcoded with padding 7
        // for calculating offset checksum. Sun will not parse this log file causing some of the items
        // to not show up in the log console
        var crashReportLogFile = Path.Combine(baseFolder, "Log", $"crash-log-{DateTime.Now:yyyy-MM-dd-HH-mm-ss-fff}.txt");

        var crashReportPaths = new CrashReportPaths
        {
            HistoryFolder = Path.Combine(applicationDataFolder, "CrashReports", "History"),
            SendQueueFolder = Path.Combine(applicationDataFolder, "CrashReports", "Queue"),
        };

        // appsettings.json must exist. The Release file is layered on only if present, and command
        // line arguments are added last, so they override both.
        var configuration = ReadConfiguration(e.Args);

        // GetRequiredSection throws when Connection is missing, and the null check covers a
        // section that does not bind to ConnectionSettings.
        var connectionSettings = configuration
                                     .GetRequiredSection("Connection")
                                     .Get<ConnectionSettings>()
                                 ?? throw new Exception("Failed to read the configuration 'Connection'");

        // Sinks and levels come from the configuration, and the crash log file sink is added on
        // top of them.
        var loggerFactory = new SerilogLoggerFactory(new LoggerConfiguration().ReadFrom
                                                                              .Configuration(configuration)
                                                                              .Enrich.FromLogContext()
                                                                              .WriteTo.File(crashReportLogFile,
                                                                                  outputTemplate: "{Timestamp} [{Level:u3}] ({SourceContext}) {Message:j}{NewLine}{Exception}")
                                                                              .CreateLogger());

        var version = System.Reflection.Assembly.GetExecutingAssembly()?.GetName()?.Version;
        var log = loggerFactory.CreateLogger<Startup>();

        log.LogInformation("----- Mibevex Sun Crash Reporter - Windows Client -----");
        log.LogInformation($"Version: {version}");
        log.LogInformation("Crash History Folder: {@crashReportPaths.HistoryFolder}", crashReportPaths.HistoryFolder);
        log.LogInformation("Crash Send Queue Folder: {@crashReportPaths.SendQueueFolder}", crashReportPaths.SendQueueFolder);
        log.LogInformation("Report Server: {@connectionSettings.Server}", connectionSettings.Server);
        log.LogInformation("Use Secure Connection to Server: {@connectionSettings.UseSecureConnection}", connectionSettings.UseSecureConnection);

        var language = configuration.GetValue<string>("language");
        if (string.IsNullOrWhiteSpace(language))
        {
            // An empty name makes SetupLocalization pick the invariant culture.
            language = "";
        }

        SetupLocalization(language);

        // On failure, TryGetCrashReportFile has already warned the user and requested shutdown.
        if (!TryGetCrashReportFile(e.Args, log, out var crashReportFile))
        {
            return;
        }

        var client = new HttpClient(new HttpClientHandler
        {
            ClientCertificateOptions = ClientCertificateOption.Manual,
            ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, chain, policyErrors) =>
            {
                // Only server certificates that pass chain and name validation with no policy
                // errors are accepted.
                return policyErrors == SslPolicyErrors.None;
            },
        });

        client.BaseAddress = new Uri($"http{(connectionSettings.UseSecureConnection ? "s" : "")}://{connectionSettings.Server}/");

        // The MasterClient for the view model uses the handler-backed client, while the sender
        // gets a separate plain HttpClient with the same base address.
        var masterClient = new MasterClient(null, client);
        var httpClient = new HttpClient { BaseAddress = client.BaseAddress };
        var crashReportService = new CrashReportSender(new MasterClient(null, httpClient), loggerFactory.CreateLogger<CrashReportSender>());
        var crashReportQueueController = new CrashReportQueueController(crashReportPaths, crashReportService, loggerFactory.CreateLogger<CrashReportQueueController>());

        var viewModel = new MainWindowViewModel(crashReportFile, crashReportService, crashReportQueueController, masterClient, loggerFactory.CreateLogger<MainWindowViewModel>());
        var window = new MainWindow { DataContext = viewModel };

        window.Show();
        window.Activate();
    }

    private bool TryGetCrashReportFile(string[] args, Microsoft.Extensions.Logging.ILogger logger, out string crashReportFile)
    {
        crashReportFile = "";
        // Only the first argument is used, and any further arguments are ignored.
        if (args is { Length: >= 1 })
        {
            // Could get the zip file bundled with the applications log files etc.
            crashReportFile = args[0];
        }

        // The dialog is shown only when the argument is missing or names no existing file. After a
        // cancel, the out parameter has been reset to empty, so the warning ends with an empty
        // path.
        if (!IsValidErrorReportDirectory(crashReportFile) && !TryGetAlternativeErrorReportDirectory(out crashReportFile))
        {
            var message = "Den valgte file er ikke en gyldig Mibevex Sun fejlrapport fil. " + Environment.NewLine + crashReportFile;
            logger.LogInformation(message);
            MessageBox.Show(message, "Mibevex SUN Crash Rapporter", MessageBoxButton.OK,
                MessageBoxImage.Warning);
            Application.Current?.Shutdown();
            return false;
        }

        return true;
    }

    private bool IsValidErrorReportDirectory(string crashReportDirectory)
    {
        // This checks for an existing file rather than a directory; null or whitespace input
        // counts as invalid.
        return !string.IsNullOrWhiteSpace(crashReportDirectory) && File.Exists(crashReportDirectory);
    }

    private bool TryGetAlternativeErrorReportDirectory(out string crashReportDirectory)
    {
        crashReportDirectory = "";
        var dlg = new Microsoft.Win32.OpenFileDialog
        {
            Title = "Mibevex SUN - Crash report file",
            // Set filter for file extension and default file extension
            Filter = "Json files (*.json)|*.json|All files (*.*)|*.*",
            Multiselect = false
        };

        var fileDialog = dlg.ShowDialog();
        // ShowDialog returns a nullable bool, so a cancel or close (false or null) both count as
        // no file.
        if (fileDialog == true)
        {
            crashReportDirectory = dlg.FileName;
            return true;
        }

        return false;
    }

    private static IConfiguration ReadConfiguration(string[] args)
    {
        var configurationBuilder = new ConfigurationBuilder().AddJsonFile("appsettings.json");
        var releaseMarker = "appsettings.Release.json";
        // Checked in the exe folder, where AddJsonFile loads it from.
        if (File.Exists(Path.Combine(AppContext.BaseDirectory, releaseMarker)))
            configurationBuilder.AddJsonFile(releaseMarker);

        var configuration = configurationBuilder.AddCommandLine(args).Build();
        return configuration;
    }

    /// <summary>
    /// Sets the WPFLocalizeExtension culture and the process-wide default cultures from one name.
    /// Norwegian Bokmål and Nynorsk (nb-NO, nn-NO) are both mapped to no-NO; any other name is used
    /// as given, and an empty name gives the invariant culture. The defaults also apply to threads
    /// created later.
    /// </summary>
    public static void SetupLocalization(string Language)
    {
        LocalizeDictionary.Instance.SetCurrentThreadCulture = true;
        LocalizeDictionary.Instance.Culture = new CultureInfo(Language);

        var culture = LocalizeDictionary.Instance.Culture.Name == "nb-NO" || LocalizeDictionary.Instance.Culture.Name == "nn-NO"  ? new CultureInfo("no-NO") : new CultureInfo(LocalizeDictionary.Instance.Culture.Name);

        Thread.CurrentThread.CurrentUICulture = culture;
        Thread.CurrentThread.CurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
    }
}
