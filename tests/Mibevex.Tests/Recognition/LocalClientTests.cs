using Mibevex.SunWin.Logic.LocalService;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging.Abstractions;

namespace Mibevex.Tests.Recognition;

public sealed class LocalClientTests : IDisposable
{
    private readonly string root = Path.Combine(Path.GetTempPath(), "local-client-" + Guid.NewGuid());

    public void Dispose()
    {
        Directory.Delete(root, recursive: true);
    }

    [Fact]
    public async Task ListsTheModelsOfTheBuiltInPersonalAndConfiguredFolders()
    {
        var builtIn = Guid.NewGuid();
        var personal = Guid.NewGuid();
        var configured = Guid.NewGuid();
        TestModel.Write(Path.Combine(root, "models", "A"), builtIn, "Built in");
        TestModel.Write(Path.Combine(root, "personal", "nested", "B"), personal, "Personal");
        TestModel.Write(Path.Combine(root, "extra", "C"), configured, "Configured");
        // Not models: a file missing, and a config without an id.
        File.Delete(Path.Combine(TestModel.Write(Path.Combine(root, "models", "D"), Guid.NewGuid(), "Incomplete"), "HCLG.fst"));
        TestModel.Write(Path.Combine(root, "models", "E"), Guid.Empty, "No id");
        var applicationInformation = new ApplicationInformation
        {
            RecognizerModelsFolder = Path.Combine(root, "models"),
            PersonalRecognizerModelsFolder = Path.Combine(root, "personal"),
        };
        var settings = new LocalRecognizerSettings { ModelFolders = [Path.Combine(root, "extra"), Path.Combine(root, "missing")] };
        var client = new LocalClient(applicationInformation, settings, NullLogger<LocalClient>.Instance);

        var models = (await client.UpdateAvailableRecognizers()).ToList();

        Assert.Equal(new[] { builtIn, personal, configured }, models.Select(m => m.WorkerConfig.Id));
        Assert.Equal(Path.Combine(root, "personal", "nested", "B"), models[1].Folder);
        Assert.Equal("Configured", new AvailableRecognizerModel(models[2]).Name);
        Assert.Null(client.CheckAvailableRecognizer(Path.Combine(root, "models", "D")));
    }

    [Fact]
    public async Task ModelWithSettingsOnlyTheDecoderReadsIsListed()
    {
        var id = Guid.NewGuid();
        string folder = TestModel.Write(Path.Combine(root, "models", "A"), id, "Typed");
        // Keys the Kaldi decoder factory reads from the same file, unknown to WorkerConfig.
        File.AppendAllText(Path.Combine(folder, "worker_config.yaml"),
            "  endpoint:\n" +
            "    rule2:\n" +
            "      min-trailing-silence: 0.3\n" +
            $"recognizer-type-id: {Guid.NewGuid()}\n");
        var applicationInformation = new ApplicationInformation
        {
            RecognizerModelsFolder = Path.Combine(root, "models"),
            PersonalRecognizerModelsFolder = Path.Combine(root, "personal"),
        };
        var client = new LocalClient(applicationInformation, new LocalRecognizerSettings(), NullLogger<LocalClient>.Instance);

        var models = (await client.UpdateAvailableRecognizers()).ToList();

        Assert.Equal(id, Assert.Single(models).WorkerConfig.Id);
    }
}
