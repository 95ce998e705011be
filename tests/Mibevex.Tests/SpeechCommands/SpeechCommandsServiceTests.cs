using Mibevex.Master.ApiClient;
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using WindowsInput.Native;

namespace Mibevex.Tests.SpeechCommands;

public class SpeechCommandsServiceTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("speech-commands-").FullName;

    public void Dispose()
    {
        Directory.Delete(folder, recursive: true);
    }

    [Fact]
    public async Task OfflineCommandsAreSavedTwiceAndTheLastSaveIsReadBackAsThePersonalSet()
    {
        var applicationInformation = new ApplicationInformation { OfflineSpeechCommandsFile = Path.Combine(folder, "offline_speech_commands.json") };
        var activeSpeechCommands = new ActiveSpeechCommands();
        activeSpeechCommands.InitializeBuiltInCommands(new Dictionary<string, System.Windows.Input.ICommand>(), [], []);
        var service = new SpeechCommandsService(activeSpeechCommands,
            new SpeechCommandsLoader(applicationInformation, null!, NullLogger<SpeechCommandsLoader>.Instance),
            new UserInformation { OfflineMode = true }, null!, applicationInformation, NullLogger<SpeechCommandsService>.Instance);

        await service.SaveUserSpeechCommands(Guid.Empty, [new SpeechCommand { Triggers = ["ny linje"], Actions = [new ActionKeypress { Key = VirtualKeyCode.RETURN }] }], CancellationToken.None);
        await service.SaveUserSpeechCommands(Guid.Empty, [new SpeechCommand { Triggers = ["nyt afsnit"], Actions = [new ActionText { Text = "\n\n" }] }], CancellationToken.None);
        service.LoadOfflineSpeechCommandsFile();

        var personal = Assert.Single(activeSpeechCommands.UserGlobalSpeechCommands);
        Assert.True(personal.Information.HasWriteAccess);
        var command = Assert.Single(personal.SpeechCommands);
        Assert.Equal(["nyt afsnit"], command.Triggers);
        Assert.Equal("\n\n", Assert.IsType<ActionText>(Assert.Single(command.Actions)).Text);
    }

    [Fact]
    public void ServerSetsAreLoadedInPriorityOrderAndASetThatDoesNotParseIsLeftOut()
    {
        var model = Guid.NewGuid();
        static string Set(string trigger) => JsonConvert.SerializeObject(new SpeechCommandFileContainer([new SpeechCommand { Triggers = [trigger], Actions = [new ActionText { Text = trigger }] }]));
        var applicationInformation = new ApplicationInformation();
        var activeSpeechCommands = new ActiveSpeechCommands();
        activeSpeechCommands.InitializeBuiltInCommands(new Dictionary<string, System.Windows.Input.ICommand>(), [], []);
        var service = new SpeechCommandsService(activeSpeechCommands,
            new SpeechCommandsLoader(applicationInformation, null!, NullLogger<SpeechCommandsLoader>.Instance),
            new UserInformation(), null!, applicationInformation, NullLogger<SpeechCommandsService>.Instance);

        service.SetUserSpeechCommands(new UserSpeechCommandsDto
        {
            UserGlobalSpeechCommands = [new UserGlobalSpeechCommands { SpeechCommands = Set("personal"), HasWriteAccess = true }],
            UserRecognizerTypeSpecificSpeechCommands = [new UserRecognizerTypeSpecificSpeechCommands { SpeechCommands = Set("personal model"), RecognizerTypeId = model }],
            GroupSpeechCommands =
            [
                new GroupSpeechCommands { SpeechCommands = "{ not json", GroupName = "broken" },
                new GroupSpeechCommands { SpeechCommands = Set("group"), GroupName = "all models" },
            ],
            RecognizerTypeSpeechCommands = [new RecognizerTypeSpeechCommands { SpeechCommands = Set("model"), RecognizerTypeId = model }],
        });

        var triggers = activeSpeechCommands.GetSpeechCommands(model).Select(c => string.Join(",", c.SpeechCommands.SelectMany(s => s.Triggers))).ToList();
        Assert.Equal(["personal", "personal model", "group", "model", ""], triggers);
    }
}
