/*
 * Backs an About view: it shows the application version, the server address and secure-connection
 * flag, the login state and the offline and development modes, and it offers commands to check the
 * server connection and open the local folder. Most values are read live from the injected
 * UserInformation, ApplicationInformation, ConnectionSettings and OnlineClient rather than copied.
 * The constructor re-raises each PropertyChanged event from three of these sources under the same
 * name, so bound views refresh when a source changes. Double-clicking the version three times
 * toggles development mode.
 */
using System.Diagnostics;
using System.IO;
using Mibevex.Master.ApiClient;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.ViewModel;

public class AboutViewModel : ViewModelBase
{
    private readonly UserInformation userInformation;
    private readonly ApplicationInformation applicationInformation;
    private readonly ConnectionSettings connectionSettings;
    private readonly OnlineClient onlineClient;
    /// <summary>
    /// The count runs for the whole life of the view model and is not reset after a pause; only
    /// reaching three sets it back to zero.
    /// </summary>
    private int doubleClickCount = 0;

    public bool OfflineMode => userInformation.OfflineMode;
    public bool DevelopmentMode => userInformation.DevelopmentMode;
    public bool IsLoggedIn => onlineClient.IsLoggedIn;

    public Version Version => applicationInformation.Version;
    /// <summary>
    /// The empty setter discards any value assigned to it, so a two-way binding can exist without
    /// changing the connection settings.
    /// </summary>
    public string Server { get => connectionSettings.Server; set { } }
    public bool UseSecureConnection { get => connectionSettings.UseSecureConnection; set { } }

    public CheckServerConnectionCommand CheckServerConnectionCommand { get; }
    public RelayCommand OpenLocalWorkFolderCommand { get; }

    public AboutViewModel(UserInformation userInformation, ApplicationInformation applicationInformation,
        ConnectionSettings connectionSettings, CheckServerConnectionCommand CheckServerConnectionCommand, OnlineClient onlineClient)
    {
        this.userInformation = userInformation;
        this.applicationInformation = applicationInformation;
        this.connectionSettings = connectionSettings;
        this.CheckServerConnectionCommand = CheckServerConnectionCommand;
        this.onlineClient = onlineClient;
        OpenLocalWorkFolderCommand = new RelayCommand((_) => OpenLocalWorkFolder());

        // Event names are passed on unchanged, so only source properties that share a name with a
        // property here, such as Server or OfflineMode, update a bound view; the subscriptions
        // also make the sources keep a reference to this view model.
        connectionSettings.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
        onlineClient.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
        userInformation.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
    }

    public void VersionDoubleClicked()
    {
        // Example: the third call flips DevelopmentMode and resets the count, so three more calls
        // are needed to flip it back.
        doubleClickCount++;
        if (doubleClickCount >= 3)
        {
            userInformation.DevelopmentMode = !userInformation.DevelopmentMode;
            doubleClickCount = 0;
        }
    }

    public void OpenLocalWorkFolder()
    {
        // This opens the parent of the work folder, not the work folder itself; GetParent yields
        // null for a root path, and then nothing is started.
        var mibevexFolder = Directory.GetParent(applicationInformation.Workfolder)?.FullName;
        if (mibevexFolder != null)
        {
            Process.Start(new ProcessStartInfo()
            {
                FileName = "explorer.exe",
                Arguments = $"\"{mibevexFolder}\"",
                UseShellExecute = true,
            });
        }
    }
}
