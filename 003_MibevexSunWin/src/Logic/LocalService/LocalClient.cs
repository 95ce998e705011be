/*
 * Discovers local recognizer models by scanning a built-in folder, a personal folder and the
 * user-configured folders with RecognizerModelFilesReader, logging how many it finds. It can also
 * check a single folder for one model.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Mibevex.Sun.Shared.Logic;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.LocalService;

public class LocalClient : BaseNotifyPropertyChanged
{
    private readonly ApplicationInformation applicationInformation;
    private readonly LocalRecognizerSettings localRecognizerSettings;
    private readonly ILogger<LocalClient> logger;

    public LocalClient(ApplicationInformation applicationInformation, LocalRecognizerSettings localRecognizerSettings, ILogger<LocalClient> logger)
    {
        this.applicationInformation = applicationInformation;
        this.localRecognizerSettings = localRecognizerSettings;
        this.logger = logger;
    }

    /// <summary>
    /// Check if any models exist in the predefined folder, the personal model folder and the configured model folders.
    /// Returns all the valid recognizers found
    /// </summary>
    public Task<IEnumerable<RecognizerFilesStatus>> UpdateAvailableRecognizers()
    {
        // The built-in folder is scanned first, then the personal one, then the configured ones in
        // settings order, and results keep that order; a folder listed twice is scanned twice and
        // its models appear twice.
        var localRecognizerModelFolders = new List<string> { applicationInformation.RecognizerModelsFolder, applicationInformation.PersonalRecognizerModelsFolder };
        localRecognizerModelFolders.AddRange(localRecognizerSettings.ModelFolders);
        var recognizerFilesStatuses = new List<RecognizerFilesStatus>();
        foreach (var folder in localRecognizerModelFolders)
        {
            logger.LogInformation("Checks for models in " + folder);
            // A folder that does not exist yields an empty list here rather than an error.
            var exeModels = RecognizerModelFilesReader.FindAllRecognizers(folder);
            // The doubled braces make the interpolated string emit a literal {@exeModels}
            // placeholder, which the logger fills with the list as a structured value.
            logger.LogInformation($"Found {exeModels.Count} models in folder {folder} {{@exeModels}}", exeModels);
            recognizerFilesStatuses.AddRange(exeModels);
        }

        logger.LogInformation($"Total number of models found: {recognizerFilesStatuses.Count}");
        // The scan runs synchronously on the caller's thread; the list is only wrapped in an
        // already completed Task.
        return Task.FromResult((IEnumerable<RecognizerFilesStatus>)recognizerFilesStatuses);
    }

    public RecognizerFilesStatus CheckAvailableRecognizer(string folder)
    {
        logger.LogInformation("Checks for models in " + folder);
        var recognizers = RecognizerModelFilesReader.FindAllRecognizers(folder);
        logger.LogInformation($"Found {recognizers.Count} models in folder {folder} {{@exeModels}}", recognizers);

        // Returns the first valid model in the folder or its subfolders, in enumeration order, or
        // null when none passes validation.
        return recognizers.Count == 0 ? null : recognizers[0];
    }
}
