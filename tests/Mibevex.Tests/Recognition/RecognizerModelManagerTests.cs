using Mibevex.SunWin.Logic.AutomaticBehavior;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.Service.TextTransfer;
using Mibevex.SunWin.Model;
using Mibevex.Tests.Startup;
using Microsoft.Extensions.Logging.Abstractions;

namespace Mibevex.Tests.Recognition;

public sealed class RecognizerModelManagerTests : IDisposable
{
    private readonly string root = Path.Combine(Path.GetTempPath(), "model-manager-" + Guid.NewGuid());

    public void Dispose()
    {
        Directory.Delete(root, recursive: true);
    }

    private ApplicationInformation ApplicationInformation()
    {
        var applicationInformation = ApplicationSettingsTests.ApplicationInformationIn(root);
        applicationInformation.RecognizerModelsFolder = Path.Combine(root, "models");
        applicationInformation.PersonalRecognizerModelsFolder = Path.Combine(root, "personal");
        return applicationInformation;
    }

    /// <summary>The services SettingsSaver listens to besides the model manager need the Windows desktop.</summary>
    private static T Unconstructed<T>() => (T)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(T));

    [Fact]
    public async Task StoredSelectionIsKeptAndANewSelectionIsSavedForTheNextStart()
    {
        // Built-in models are listed before personal ones: without a stored selection the
        // built-in one would be taken.
        var first = Guid.NewGuid();
        var second = Guid.NewGuid();
        TestModel.Write(Path.Combine(root, "models", "B"), first, "B model");
        TestModel.Write(Path.Combine(root, "personal", "A"), second, "A model");
        var applicationInformation = ApplicationInformation();
        var stored = new StoredUserSettings { RecognizerModelId = second, RecognizerModelName = "A model" };
        using var manager = TestModel.CreateModelManager(applicationInformation, stored);
        _ = new SettingsSaver(new UserInformation(), Unconstructed<HotKeysHandler>(), Unconstructed<TextTransferService>(), applicationInformation, stored,
            Unconstructed<WakeUpWordRecognizer>(), manager, Unconstructed<DedicatedApplicationTransfer>(), Unconstructed<OnlineClient>());

        await manager.UpdateAvailableModels();

        Assert.Equal(second, manager.SelectedLiveRecognizerModel!.Id);
        Assert.Equal(["A model", "B model"], manager.RecognizerModels.Select(m => m.Name));

        manager.SelectedLiveRecognizerModel = manager.RecognizerModels.Single(m => m.Id == first);
        var reread = new SettingsReader(applicationInformation.UserSettingsFile, NullLogger.Instance).Read(new DefaultApplicationSettings(), applicationInformation);
        Assert.Equal((first, "B model"), (reread.RecognizerModelId, reread.RecognizerModelName));
        using var nextStart = TestModel.CreateModelManager(applicationInformation, reread);
        await nextStart.UpdateAvailableModels();

        Assert.Equal(first, nextStart.SelectedLiveRecognizerModel!.Id);
    }

    [Fact]
    public async Task SelectedModelThatIsGoneIsReplacedByTheFirstListed()
    {
        var kept = Guid.NewGuid();
        TestModel.Write(Path.Combine(root, "models", "A"), kept, "Kept");
        string removed = TestModel.Write(Path.Combine(root, "models", "B"), Guid.NewGuid(), "Removed");
        var stored = new StoredUserSettings();
        using var manager = TestModel.CreateModelManager(ApplicationInformation(), stored);
        await manager.UpdateAvailableModels();
        manager.SelectedLiveRecognizerModel = manager.RecognizerModels.Single(m => m.Name == "Removed");

        Directory.Delete(removed, recursive: true);
        await manager.UpdateAvailableModels();

        Assert.Equal(kept, Assert.Single(manager.RecognizerModels).Id);
        Assert.Equal(kept, manager.SelectedLiveRecognizerModel!.Id);
    }
}
