using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging.Abstractions;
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
}
