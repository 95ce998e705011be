using Mibevex.SunWin.Logic.LocalInference;
using Mibevex.SunWin.Logic.Service;
using Microsoft.Extensions.Logging.Abstractions;

namespace Mibevex.Tests.LocalInference;

public class FolderCleanupTests
{
    [Fact]
    public void CleanDeletesOnlyTheWorkerLogsOlderThanMaxAge()
    {
        var root = Directory.CreateTempSubdirectory("cleanup-").FullName;
        try
        {
            var logs = Directory.CreateDirectory(Path.Combine(LocalInferenceManager.GetLogsFolder(root), "kaldi-5100")).FullName;
            var old = Path.Combine(logs, "log-old.txt");
            var recent = Path.Combine(logs, "log-recent.txt");
            File.WriteAllText(old, "");
            File.WriteAllText(recent, "");
            File.SetLastWriteTimeUtc(old, DateTime.UtcNow.AddDays(-32));
            File.SetLastWriteTimeUtc(recent, DateTime.UtcNow.AddDays(-30));
            var configuration = new FolderCleanupConfiguration
            {
                Enable = true,
                Folders = [LocalInferenceManager.GetLogsFolder(root)],
                MaxAge = TimeSpan.FromDays(31),
                SearchPattern = "*"
            };

            new FolderCleanup(configuration, NullLogger<FolderCleanup>.Instance).Clean();

            Assert.Equal([recent], Directory.GetFiles(logs));
        }
        finally
        {
            Directory.Delete(root, recursive: true);
        }
    }
}
