/*
 * Lets the user pick a zip file, unpacks it into a temporary folder under the work folder,
 * installs each recognizer model in it that passes the checks, and then selects the first
 * installed model as the live recognizer. Execute guards against a second concurrent run with a
 * lock and IsRunning, then runs the work on a thread-pool task. InstallModel drives the file
 * dialog, Unzip, RecognizerModelFilesReader and InstallRecognizerModel, and its result feeds
 * SelectModel once the model list is refreshed. Each model ends up in a folder named after its
 * friendly name, under either the per-user or the shared models folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.LocalService;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace Mibevex.SunWin.Logic.Command;

public class InstallOfflineRecognizerModelCommand : BaseCommand
{
    private readonly ApplicationInformation applicationInformation;
    private readonly RecognizerModelManager recognizerModelManager;
    private readonly IInstallationType installationType;
    private readonly ILogger<InstallOfflineRecognizerModelCommand> logger;

    private bool _IsRunning;

    /// <summary>
    /// The setter also raises CanExecuteChanged, so a bound control is disabled while an install
    /// runs and enabled again when the flag is cleared.
    /// </summary>
    public bool IsRunning
    {
        get { return _IsRunning; }
        private set { SetField(ref _IsRunning, value); InvokeCanExecuteChangedEvent(); }
    }

    /// <summary>
    /// Makes the check and the set of IsRunning in Execute one step, so two quick invocations
    /// cannot both start an install.
    /// </summary>
    private object lockObject = new object();

    public InstallOfflineRecognizerModelCommand(ApplicationInformation applicationInformation, RecognizerModelManager recognizerModelManager, IInstallationType installationType, ILogger<InstallOfflineRecognizerModelCommand> logger)
    {
        this.applicationInformation = applicationInformation;
        this.recognizerModelManager = recognizerModelManager;
        this.installationType = installationType;
        this.logger = logger;
    }

    public override bool CanExecute(object parameter)
    {
        return !IsRunning;
    }

    public override void Execute(object parameter)
    {
        logger.LogInformation("Executes command: InstallOfflineRecognizerModelCommand");

        lock (lockObject)
        {
            if (IsRunning)
            {
                logger.LogInformation("Command InstallOfflineRecognizerModelCommand is already running");
                return;
            }

            IsRunning = true;
        }

        // The dialog, extraction and file moves run here, so Execute returns at once.
        Task.Run(async () =>
        {
            // Starts empty so that, when InstallModel throws, SelectModel still gets a list and
            // simply returns.
            List<RecognizerFilesStatus> installedModels = new List<RecognizerFilesStatus>();
            try
            {
                installedModels = InstallModel();
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to install the recognizer model");
            }
            finally
            {
                // Cleared in finally so the command becomes usable again even when InstallModel
                // throws.
                IsRunning = false;
            }

            // The list is refreshed first because SelectModel looks the new model up by Id in
            // RecognizerModels.
            await recognizerModelManager.UpdateAvailableModels();
            SelectModel(installedModels);
        });

    }

    /// <summary>
    /// Makes the loaded model whose Id matches the first entry of the list the selected live model.
    /// It returns without change when the list is empty, the entry has no WorkerConfig, or no
    /// loaded model has that Id.
    /// </summary>
    private void SelectModel(List<RecognizerFilesStatus> models)
    {
        if (models.Count <= 0)
        {
            return;
        }

        var last = models[0];
        if (last.WorkerConfig == null)
        {
            return;
        }

        var id = last.WorkerConfig.Id;
        var recognizerModel = recognizerModelManager.RecognizerModels.Where(x => x.Id == id).FirstOrDefault();
        if (recognizerModel == null)
        {
            return;
        }

        recognizerModelManager.SelectedLiveRecognizerModel = recognizerModel;
    }

    /// <summary>
    /// Returns the models that passed the checks and were handed to InstallRecognizerModel. It is
    /// empty when the dialog is cancelled, the zip cannot be read, or the zip holds no usable
    /// model.
    /// </summary>
    private List<RecognizerFilesStatus> InstallModel()
    {
        List<RecognizerFilesStatus> installedModels = new List<RecognizerFilesStatus>();
        string? file = TryGetRecognizerModelFile();
        if (file == null)
        {
            return installedModels;
        }

        // The same fixed folder is used on every run; the finally block below removes it
        // afterwards.
        string tempFolder = Path.Join(applicationInformation.Workfolder, "Temp", "Install_Model");
        Directory.CreateDirectory(tempFolder);

        int extractedRecognizerModels = 0;
        try
        {
            logger.LogInformation("Extracts the " + file + " to the temporary folder: " + tempFolder);
            try
            {
                // The stream is disposed at the end of this inner try, before the folder is
                // scanned.
                using var fileStream = File.OpenRead(file);
                Unzip(fileStream, tempFolder);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to extract the choosen file: " + file);
                MessageBox.Show(string.Format(Localize.Value<string>("InstallOfflineRecognizerModelCommand.InvalidZipFile.Message"), file),
                        Localize.Value<string>("InstallOfflineRecognizerModelCommand.InvalidZipFile.Title"), MessageBoxButton.OK, MessageBoxImage.Error);
                // The outer finally still runs on this return and removes the partly extracted
                // folder.
                return installedModels;
            }


            var recognizers = RecognizerModelFilesReader.FindAllRecognizers(tempFolder);
            foreach (var recognizer in recognizers)
            {
                // A model is installed only if it is available, has a folder that exists after
                // extraction, and has a WorkerConfig.
                if (recognizer.IsAvailable && recognizer.Folder != null && Directory.Exists(recognizer.Folder) && recognizer.WorkerConfig != null)
                {
                    InstallRecognizerModel(recognizer);
                    installedModels.Add(recognizer);
                    extractedRecognizerModels += 1;
                }
            }
        }
        finally
        {
            // Runs on every exit from the try, including the early return, and also removes any
            // model folder that was not moved out.
            if (Directory.Exists(tempFolder))
            {
                Directory.Delete(tempFolder, true);
            }
        }

        if (extractedRecognizerModels == 0)
        {
            MessageBox.Show(string.Format(Localize.Value<string>("InstallOfflineRecognizerModelCommand.ZipFileDidNotContainRecognizerModel.Message"), file),
                    Localize.Value<string>("InstallOfflineRecognizerModelCommand.ZipFileDidNotContainRecognizerModel.Title"), MessageBoxButton.OK, MessageBoxImage.Error);
        }

        return installedModels;
    }


    /// <summary>
    /// Example: FriendlyName "Model: EN" becomes the folder "Model_ EN", because ':' is an invalid
    /// file name character. The folder goes under PersonalRecognizerModelsFolder for a per-user
    /// installation and under RecognizerModelsFolder otherwise.
    /// </summary>
    private string GetRecognizerModelInstallFolder(RecognizerFilesStatus recognizer)
    {
        ArgumentNullException.ThrowIfNull(recognizer.WorkerConfig, "recognizer.WorkerConfig");
        ArgumentNullException.ThrowIfNull(recognizer.WorkerConfig.FriendlyName, "recognizer.WorkerConfig.FriendlyName");
        // A name made only of dots and spaces, such as "..", trims to nothing and is rejected.
        if (recognizer.WorkerConfig.FriendlyName.Trim('.', ' ').Length == 0)
        {
            throw new ArgumentException($"The friendly name '{recognizer.WorkerConfig.FriendlyName}' cannot be used as a folder name", "recognizer.WorkerConfig.FriendlyName");
        }

        if (installationType.IsPerUserInstallation())
        {
            return Path.Combine(applicationInformation.PersonalRecognizerModelsFolder, ToValidFileName(recognizer.WorkerConfig.FriendlyName));
        }

        return Path.Combine(applicationInformation.RecognizerModelsFolder, ToValidFileName(recognizer.WorkerConfig.FriendlyName));
    }

    /// <summary>
    /// Replaces each character from GetInvalidFileNameChars with '_', for example "a/b" becomes
    /// "a_b".
    /// </summary>
    private string ToValidFileName(string fileName)
    {
        return Path.GetInvalidFileNameChars().Aggregate(fileName, (current, invalidChar) => current.Replace(invalidChar, '_'));
    }

    /// <summary>
    /// ShowDialog returns a nullable bool; both null and false count as cancelled and give null.
    /// </summary>
    private string? TryGetRecognizerModelFile()
    {
        logger.LogInformation("Shows file dialog for the user to choose the Recognizer Model File to install");

        // Open document
        OpenFileDialog openFileDialog = new OpenFileDialog
        {
            Filter = "Zip files (*.zip)|*.zip"
        };

        // Show open file dialog box
        var showDialog = openFileDialog.ShowDialog();
        if (showDialog == null || !(bool)showDialog)
        {
            logger.LogInformation("User closed the file dialog without choosing a Recognizer Model File");
            return null;
        }

        logger.LogInformation("User selected the Recognizer Model File: " + openFileDialog.FileName);
        return openFileDialog.FileName;
    }

    /// <summary>
    /// Only UnauthorizedAccessException is handled here. Any other exception goes up through
    /// InstallModel to the catch in Execute's task and is logged there.
    /// </summary>
    private void InstallRecognizerModel(RecognizerFilesStatus recognizer)
    {
        ArgumentNullException.ThrowIfNull(recognizer.WorkerConfig, "recognizer.WorkerConfig");
        ArgumentNullException.ThrowIfNull(recognizer.Folder, "recognizer.Folder");

        logger.LogInformation("Found valid recognizer model: " +
        $"Id: {recognizer.WorkerConfig.Id}, " +
        "Name: " + recognizer.WorkerConfig.FriendlyName + ", " +
        "Description: " + recognizer.WorkerConfig.FriendlyDescription + ", " +
        "Creation Date: " + recognizer.WorkerConfig.CreationDate + ", " +
        "Language: " + recognizer.WorkerConfig.Language + ", " +
        "Tag: " + recognizer.WorkerConfig.Tag);

        var installFolder = GetRecognizerModelInstallFolder(recognizer);

        logger.LogInformation("Installs recognizer model " +
        $"Id {recognizer.WorkerConfig.Id}, Name: {recognizer.WorkerConfig.FriendlyName} " +
        $"by moving the folder from '{recognizer.Folder}' to '{installFolder}'");

        try
        {
            // If folder already exists, delete it.
            // This is useful for allowing the replacement of common recognizer models during development, on the suppied center locations.
            if (Directory.Exists(installFolder))
            {
                logger.LogInformation("The install folder '" + installFolder + "' already exists, deletes it");
                Directory.Delete(installFolder, true);
            }

            var parent = Path.GetDirectoryName(installFolder);
            // Directory.Exists returns false for null, so the null test is what keeps
            // CreateDirectory from getting a null path.
            if (!Directory.Exists(parent) && parent != null)
            {
                logger.LogInformation("The install parent folder does not exists, creates it: '" + parent + "'");
                Directory.CreateDirectory(parent);
            }

            logger.LogInformation("Moves the recognizer model...");
            MoveFolder(recognizer.Folder, installFolder);
            logger.LogInformation($"Move completed successfully. The recognizer model {recognizer.WorkerConfig.Id}, {recognizer.WorkerConfig.FriendlyName} is now installed");
        }
        catch (UnauthorizedAccessException exception)
        {
            logger.LogError(exception, $"Failed to install {recognizer.WorkerConfig.Id}, {recognizer.WorkerConfig.FriendlyName}. " +
                $"The move from folder: '{recognizer.Folder}' to folder: '{installFolder}' failed. " +
                $"Asks the user to restart Mibevex SUN with administrative rights.");
            MessageBox.Show(string.Format(Localize.Value<string>("InstallOfflineRecognizerModelCommand.MissingRightsToInstallRecognizerModel.Message"), recognizer.WorkerConfig.FriendlyName, installFolder),
                    Localize.Value<string>("InstallOfflineRecognizerModelCommand.MissingRightsToInstallRecognizerModel.Title"), MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    /// <summary>
    /// Entries whose names end in '/' are directory entries and only create folders. Every path
    /// goes through GetPathInsideFolder, and ExtractToFile is called without overwrite, so a
    /// duplicate entry name throws.
    /// </summary>
    private void Unzip(Stream zippedStream, string to)
    {
        using (ZipArchive archive = new ZipArchive(zippedStream, ZipArchiveMode.Read))
        {
            archive.Entries.ToList().ForEach(entry =>
            {
                if (entry.FullName.EndsWith('/'))
                {
                    Directory.CreateDirectory(GetPathInsideFolder(to, entry.FullName.TrimEnd('/')));
                }
                else
                {
                    string filepath = GetPathInsideFolder(to, entry.FullName);
                    var directory = Path.GetDirectoryName(filepath);
                    if (directory == null)
                    {
                        throw new Exception($"Failed to get directory from filename: {filepath}. Extract location: {to}, entry name: {entry.FullName}");
                    }
                    Directory.CreateDirectory(directory);

                    entry.ExtractToFile(filepath);
                }
            });
        }
    }

    /// <summary>
    /// Example: folder C:\w\Temp with entry "..\x" resolves to C:\w\x, which lacks the prefix
    /// C:\w\Temp\ and throws. The trailing separator in the prefix stops C:\w\TempX from passing as
    /// a path inside the folder.
    /// </summary>
    private static string GetPathInsideFolder(string folder, string entryName)
    {
        string basePath = Path.GetFullPath(folder);
        string fullPath = Path.GetFullPath(Path.Join(basePath, entryName));
        string prefix = Path.EndsInDirectorySeparator(basePath) ? basePath : basePath + Path.DirectorySeparatorChar;
        if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(fullPath, basePath, StringComparison.OrdinalIgnoreCase))
        {
            throw new IOException($"The entry {entryName} points outside the extract location: {folder}");
        }
        return fullPath;
    }

    /// <summary>
    /// Directory.Move cannot move across volumes, so differing path roots fall back to a recursive
    /// copy. The source copy is then removed with the temp folder.
    /// </summary>
    private void MoveFolder(string from, string to)
    {
        if (Path.GetPathRoot(from) != Path.GetPathRoot(to))
        {
            Copy(from, to);
        }
        else
        {
            Directory.Move(from, to);
        }
    }

    /// <summary>
    /// Copies all files, then recurses into each subfolder. File.Copy is called without overwrite,
    /// so a file already present in the target throws.
    /// </summary>
    private void Copy(string sourceDir, string targetDir)
    {
        Directory.CreateDirectory(targetDir);

        foreach (var file in Directory.GetFiles(sourceDir))
        {
            var directory = Path.GetDirectoryName(Path.Combine(targetDir, Path.GetFileName(file)));
            if (directory == null)
            {
                throw new Exception($"Failed to copy from: {sourceDir} to: {targetDir}. Creating filepath using {targetDir} and {file} resulted in NULL. Does the file not exit?");
            }
            Directory.CreateDirectory(directory);
            File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)));
        }

        foreach (var directory in Directory.GetDirectories(sourceDir))
        {
            Copy(directory, Path.Combine(targetDir, Path.GetFileName(directory)));
        }
    }
}
