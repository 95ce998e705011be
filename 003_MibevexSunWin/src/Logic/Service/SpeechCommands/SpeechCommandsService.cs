/*
 * Builds and holds the active speech command set. Built-in commands come from the loader, while
 * user, group and recognizer-type commands come from a UserSpeechCommandsDto read from a local
 * file in offline mode or from the server otherwise. Every load path ends in
 * SetUserSpeechCommands, which resolves the DTO against the execute commands held by
 * ActiveSpeechCommands and replaces its dictation commands. Saving serializes commands into the
 * same JSON string in both modes, so a file saved offline is exactly what
 * LoadOfflineSpeechCommandsFile reads back.
 */
using System.IO;
using System.Windows.Input;
using Mibevex.Master.ApiClient;
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Mibevex.SunWin.Logic.Service.SpeechCommands;

public class SpeechCommandsService
{
    private ActiveSpeechCommands activeSpeechCommands;
    private SpeechCommandsLoader speechCommandsLoader;
    private readonly UserInformation userInformation;
    private readonly UserService userService;
    private readonly ApplicationInformation applicationInformation;
    private readonly ILogger<SpeechCommandsService> logger;

    public SpeechCommandsService(ActiveSpeechCommands activeSpeechCommands, SpeechCommandsLoader speechCommandsLoader,
        UserInformation userInformation, UserService userService, ApplicationInformation applicationInformation,
        ILogger<SpeechCommandsService> logger)
    {
        this.activeSpeechCommands = activeSpeechCommands;
        this.speechCommandsLoader = speechCommandsLoader;
        this.userInformation = userInformation;
        this.userService = userService;
        this.applicationInformation = applicationInformation;
        this.logger = logger;
    }

    /// <summary>
    /// Dictation and mouse-grid commands are built from the same execute-command map, which is
    /// handed to ActiveSpeechCommands together with them. The user loaders in SetUserSpeechCommands
    /// take their map from ActiveSpeechCommands.ApplicationExecuteCommands instead of rebuilding
    /// it.
    /// </summary>
    public void InitializeBuiltInSpeechCommands()
    {
        Dictionary<string, ICommand> applicationExecuteCommands = speechCommandsLoader.GetApplicationExecuteCommands();
        List<SpeechCommand> dictationCommands = speechCommandsLoader.LoadDictationCommands(applicationExecuteCommands);
        List<SpeechCommand> mouseGridSpeechCommands = speechCommandsLoader.GetMouseGridspeechCommands(applicationExecuteCommands);

        activeSpeechCommands.InitializeBuiltInCommands(applicationExecuteCommands, dictationCommands, mouseGridSpeechCommands);
    }

    public void SetUserSpeechCommands(UserSpeechCommandsDto userSpeechCommandsDto)
    {
        logger.LogInformation("Starts loading speech commands");
        List<UserGlobalSpeechCommandsWithInfo> userGlobalSpeechCommands =
            speechCommandsLoader.LoadUserGlobalSpeechCommands(userSpeechCommandsDto, activeSpeechCommands.ApplicationExecuteCommands);
        List<UserRecognizerTypeSpecificSpeechCommandsWithInfo> userRecognizerTypeSpecificSpeechCommands =
            speechCommandsLoader.LoadUserRecognizerTypeSpecificSpeechCommands(userSpeechCommandsDto, activeSpeechCommands.ApplicationExecuteCommands);
        List<GroupSpeechCommandsWithInfo> groupSpeechCommands =
            speechCommandsLoader.LoadGroupSpeechCommands(userSpeechCommandsDto, activeSpeechCommands.ApplicationExecuteCommands);
        List<RecognizerTypeSpeechCommandsWithInfo> recognizerTypeSpeechCommands =
            speechCommandsLoader.LoadRecognizerTypeSpeechCommands(userSpeechCommandsDto, activeSpeechCommands.ApplicationExecuteCommands);
        
        // Guarantees at least one writable global entry, so a user with no stored commands still
        // has a target to save into. The entry uses Guid.Empty as its id and an empty JSON object
        // as its content.
        if (userGlobalSpeechCommands.Count == 0)
        {
            logger.LogInformation("No user global speech commands, will add an empty one for the user to add new speech commands to");
            userGlobalSpeechCommands.Add(new UserGlobalSpeechCommandsWithInfo(Array.Empty<SpeechCommand>(),
                new UserGlobalSpeechCommands { HasWriteAccess = true, PostProcessId = Guid.Empty, SpeechCommands = "{}" }));
        }

        logger.LogInformation("Sets the speech commands");
        activeSpeechCommands.SetDictionSpeechCommands(userGlobalSpeechCommands, 
            userRecognizerTypeSpecificSpeechCommands, groupSpeechCommands, recognizerTypeSpeechCommands);
    }

    /// <summary>
    /// Saves the user speech commands based on settings.
    /// </summary>
    public async Task<Guid> SaveUserSpeechCommands(Guid postProcessId, IEnumerable<SpeechCommand> speechCommands, CancellationToken cancellationToken)
    {
        // The compact JSON string is stored unchanged, either as the offline file or on the
        // server. In offline mode it is read back verbatim as the SpeechCommands text of a global
        // entry.
        string speechCommandsString = JsonConvert.SerializeObject(new SpeechCommandFileContainer(speechCommands), Formatting.None);
        
        if (userInformation.OfflineMode)
        {
            logger.LogInformation("Is in offline mode, will save the file to file: {offlineSpeechCommandsFile}", applicationInformation.OfflineSpeechCommandsFile);
            // Writing to a .tmp file and then moving it over the target keeps the previous file
            // whole if the write fails or is cancelled. A cancelled write can leave the .tmp file
            // behind.
            string tmpFile = applicationInformation.OfflineSpeechCommandsFile + ".tmp";
            logger.LogInformation("Saves the speech commands to tmp file: {tmpFile}", tmpFile);
            await File.WriteAllTextAsync(tmpFile, speechCommandsString, System.Text.Encoding.UTF8, cancellationToken);
            logger.LogInformation("Moves the temp speech commands file: {tmpFile} to overwrite (if exists) the speech commands file {offlineSpeechCommandsFile} ",
                tmpFile, applicationInformation.OfflineSpeechCommandsFile);
            File.Move(tmpFile, applicationInformation.OfflineSpeechCommandsFile, overwrite: true);
            
            // Offline, no server assigns an id, so the caller's postProcessId is returned
            // unchanged; online, the id comes from the server's reply.
            return postProcessId;
        }
        else
        {
            return await userService.SaveClientApplicationSpeechCommands(postProcessId, speechCommandsString, cancellationToken);
        }
    }

    /// <summary>
    /// The mode is read on each call, so changing OfflineMode changes the source used by the next
    /// reload.
    /// </summary>
    public async Task ReloadSpeechCommands()
    {
        if (userInformation.OfflineMode)
        {
            LoadOfflineSpeechCommandsFile();
        }
        else
        {
            await LoadOnlineSpeechCommands();
        }
    }

    public void LoadOfflineSpeechCommandsFile()
    {
        
        // A missing file leaves the DTO empty rather than failing, and it is still applied, so the
        // previous active commands are replaced rather than kept.
        UserSpeechCommandsDto userSpeechCommandsDto = new UserSpeechCommandsDto();
        if (File.Exists(applicationInformation.OfflineSpeechCommandsFile))
        {
            logger.LogInformation("Loads offline user global speech command file: {offlineSpeechCommandsFile}", applicationInformation.OfflineSpeechCommandsFile);
            string speechCommands = File.ReadAllText(applicationInformation.OfflineSpeechCommandsFile, System.Text.Encoding.UTF8);

            userSpeechCommandsDto.UserGlobalSpeechCommands = new List<UserGlobalSpeechCommands>();
            // The whole file becomes one writable global entry with Guid.Empty as its id, matching
            // the placeholder SetUserSpeechCommands adds when nothing is loaded.
            userSpeechCommandsDto.UserGlobalSpeechCommands.Add(new UserGlobalSpeechCommands
            {
                HasWriteAccess = true,
                PostProcessId = Guid.Empty,
                SpeechCommands = speechCommands
            });
        }
        else
        {
            logger.LogInformation("No offline speech commands file available");
        }

        SetUserSpeechCommands(userSpeechCommandsDto);
    }

    public async Task LoadOnlineSpeechCommands()
    {
        UserSpeechCommandsDto userSpeechCommandsDto = await userService.GetClientApplicationSpeechCommands();

        // Any null list counts as an empty reply. Instead of keeping the previous commands, an
        // empty DTO is applied, the same outcome as a missing offline file.
        if (userSpeechCommandsDto == null || userSpeechCommandsDto.UserGlobalSpeechCommands == null
            || userSpeechCommandsDto.UserRecognizerTypeSpecificSpeechCommands == null || userSpeechCommandsDto.GroupSpeechCommands == null
            || userSpeechCommandsDto.RecognizerTypeSpeechCommands == null)
        {
            logger.LogWarning("Failed to update the speech commands. Did not recieve anything from the server.");
            SetUserSpeechCommands(new UserSpeechCommandsDto());
            return;
        }
        
        // Logs only the PostProcessId of each entry per category, not the command contents.
        logger.LogInformation($"Recieved speech commands: " +
            $"UserGlobalSpeechCommands: {string.Join(", ", userSpeechCommandsDto.UserGlobalSpeechCommands.Select(r => $"{r.PostProcessId}"))}" +
            $"UserRecognizerTypeSpecificSpeechCommands: {string.Join(", ", userSpeechCommandsDto.UserRecognizerTypeSpecificSpeechCommands.Select(r => $"{r.PostProcessId}"))}" +
            $"GroupSpeechCommands: {string.Join(", ", userSpeechCommandsDto.GroupSpeechCommands.Select(r => $"{r.PostProcessId}"))}" +
            $"RecognizerTypeSpeechCommands: {string.Join(", ", userSpeechCommandsDto.RecognizerTypeSpeechCommands.Select(r => $"{r.PostProcessId}"))}");
            
        SetUserSpeechCommands(userSpeechCommandsDto);
    }
}
