using System.IO;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Service;

/// <summary>
/// Removes the files that have aged out of the configured folders, e.g. old logs.
/// </summary>
public class FolderCleanup
{
    private readonly FolderCleanupConfiguration configuration;
    private readonly ILogger<FolderCleanup> logger;

    public FolderCleanup(FolderCleanupConfiguration configuration, ILogger<FolderCleanup> logger)
    {
        this.configuration = configuration;
        this.logger = logger;
    }

    /// <summary>
    /// Deletes the files last written before now minus MaxAge. A file that cannot be deleted, e.g.
    /// because it is open, is left for the next time.
    /// </summary>
    public void Clean()
    {
        if (!configuration.Enable)
        {
            return;
        }
        DateTime notBefore = DateTime.UtcNow - configuration.MaxAge;
        foreach (string folder in configuration.Folders)
        {
            if (!Directory.Exists(folder))
            {
                continue;
            }
            int deleted = 0;
            foreach (FileInfo file in new DirectoryInfo(folder).EnumerateFiles(configuration.SearchPattern, SearchOption.AllDirectories))
            {
                if (file.LastWriteTimeUtc >= notBefore)
                {
                    continue;
                }
                try
                {
                    file.Delete();
                    deleted++;
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                {
                    logger.LogWarning(ex, "Failed to delete the old file '{File}'", file.FullName);
                }
            }
            logger.LogInformation("Deleted {Count} file(s) older than {MaxAge} in '{Folder}'", deleted, configuration.MaxAge, folder);
        }
    }
}
