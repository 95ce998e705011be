namespace Mibevex.SunWin.Logic.Service;

/// <summary>
/// Which folders <see cref="FolderCleanup"/> ages, and how: files matching
/// <see cref="SearchPattern"/>, in the folders and their subfolders, last written more than
/// <see cref="MaxAge"/> ago.
/// </summary>
public class FolderCleanupConfiguration
{
    public bool Enable { get; set; }
    public IReadOnlyList<string> Folders { get; set; } = [];
    public TimeSpan MaxAge { get; set; }
    public string SearchPattern { get; set; } = "*";
}
