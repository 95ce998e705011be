using System.Runtime.CompilerServices;
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.Tests.Startup;
using Microsoft.Extensions.DependencyInjection;

namespace Mibevex.Tests.SpeechCommands;

/// <summary>
/// The built-in speech commands shipped in Commands.json, loaded in the client's container as
/// Startup loads them (ClientContainer.StandInForTheDesktop); the StopRecognizer command counts
/// its runs.
/// </summary>
public sealed class BuiltInSpeechCommandsTests : IDisposable
{
    private readonly string workfolder = Directory.CreateTempSubdirectory("built-in-commands-").FullName;

    public void Dispose() => Directory.Delete(workfolder, true);

    private sealed class CountingStopRecognizerCommand : StopRecognizerCommand
    {
        private CountingStopRecognizerCommand() : base(null!, null!, null!) { }
        public int Runs { get; private set; }
        public override bool CanExecute(object parameter) => true;
        public override void Execute(object parameter) => Runs++;
    }

    [Fact]
    public void StopDikteringInTheShippedFileStopsTheRecognizerOnceAndOtherSpeechStaysText()
    {
        var services = ClientContainer.BuildAsStartupDoes(ClientContainer.PrepareWorkfolder(workfolder));
        ClientContainer.StandInForTheDesktop(services);
        // Its constructor takes LiveRecognition, which the container can't build here.
        var stopRecognizer = (CountingStopRecognizerCommand)RuntimeHelpers.GetUninitializedObject(typeof(CountingStopRecognizerCommand));
        services.AddSingleton<StopRecognizerCommand>(stopRecognizer);
        using var provider = services.BuildServiceProvider().InitializeBuiltInSpeechCommands();
        var parser = provider.GetRequiredService<RecognitionToActionParser>();

        var stop = parser.Parse("stop diktering", Guid.Empty);
        var question = parser.Parse("hvad er klokken", Guid.Empty);
        // As the text transfer runs a command action.
        Assert.IsType<ActionExecuteCommand>(Assert.Single(stop.Actions)).Execute!();

        Assert.Equal(1, stopRecognizer.Runs);
        Assert.Equal("StopRecognizer", Assert.Single(stop.SpeechCommands).Command.Name);
        Assert.Equal("hvad er klokken", Assert.IsType<ActionText>(Assert.Single(question.Actions)).Text);
        Assert.Empty(question.SpeechCommands);
    }
}
