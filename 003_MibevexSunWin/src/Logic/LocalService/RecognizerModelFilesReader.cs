/*
 * Finds and validates recognizer model folders on disk. A folder counts as a model when every file
 * in a fixed list exists under it and its worker_config.yaml parses into a WorkerConfig with a
 * tag, a non-empty id, a friendly name and a decoder section. FindAllRecognizers walks a folder
 * tree and collects every valid folder, and Read resolves the first valid folder under a path.
 * ContainsRecognizer is the single check both rely on. YAML parsing is limited to one thread at a
 * time by a lock.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using YamlDotNet.Serialization;

namespace Mibevex.SunWin.Logic.LocalService;

/// <summary>
/// Outcome of checking a folder: on success Folder and WorkerConfig are set and Error stays null;
/// on failure only Error is set.
/// </summary>
public class RecognizerFilesStatus
{
    public bool IsAvailable { get; set; }
    public string Error { get; set; }
    public string Folder { get; set; }
    public WorkerConfig WorkerConfig { get; set; }
}

public static class RecognizerModelFilesReader
{
    /// <summary>
    /// Paths are relative to the model folder, so the ivector_extractor entries require that
    /// subfolder. Because worker_config.yaml is in the list, a folder without it fails before any
    /// parsing.
    /// </summary>
    private static readonly string[] modelFiles =
    [
        "words.txt",
        "mfcc_hires.conf",
        "ivector_extractor.conf",
        "HCLG.fst",
        "final.mdl",
        "ivector_extractor/final.dubm",
        "ivector_extractor/final.ie",
        "ivector_extractor/final.mat",
        "ivector_extractor/global_cmvn.stats",
        "ivector_extractor/online_cmvn.conf",
        "ivector_extractor/splice.conf",
        "worker_config.yaml",
    ];

    public static List<RecognizerFilesStatus> FindAllRecognizers(string folder)
    {
        var exeModels = new List<RecognizerFilesStatus>();
        if (!Directory.Exists(folder))
        {
            return exeModels;
        }

        // The root itself is checked along with every descendant at any depth, and each matching
        // folder yields its own entry, so nested models are all found.
        var subFolders = new List<string> { folder };
        subFolders.AddRange(Directory.EnumerateDirectories(folder, "*", SearchOption.AllDirectories));
        foreach (var subFolder in subFolders)
        {
            var (modelAvailable, _, _) = ContainsRecognizer(subFolder);
            if (modelAvailable)
            {
                // Read repeats the search from subFolder and finds subFolder itself first, so the
                // folder is checked again before it is added; the IsAvailable guard drops it if
                // the files changed between checks.
                var config = Read(subFolder);
                if (config.IsAvailable)
                {
                    exeModels.Add(config);
                }
            }
        }
        return exeModels;
    }

    /// <summary>
    /// Returns the first folder, the root first and then its descendants in enumeration order, that
    /// passes ContainsRecognizer, or null. The folder must exist, since
    /// Directory.EnumerateDirectories throws on a missing root.
    /// </summary>
    public static string SearchFolderAndSubFolders(string folder)
    {
        var subFolders = new List<string> { folder };
        subFolders.AddRange(Directory.EnumerateDirectories(folder, "*", SearchOption.AllDirectories));
        foreach (var subFolder in subFolders)
        {
            var (modelAvailable, _, _) = ContainsRecognizer(subFolder);
            if (modelAvailable)
            {
                return subFolder;
            }
        }
        return null;
    }

    public static RecognizerFilesStatus Read(string folder)
    {
        var subFolder = SearchFolderAndSubFolders(folder);

        // When nothing valid is found, the original folder is checked so that the returned Error
        // explains why it failed, for example which files are missing.
        var (modelAvailable, error, config) = ContainsRecognizer(subFolder ?? folder);
        if (!modelAvailable)
        {
            return new RecognizerFilesStatus
            {
                IsAvailable = false,
                Error = error
            };
        }
        // Folder is the resolved folder, which can be deeper than the one passed in.
        return new RecognizerFilesStatus
        {
            IsAvailable = true,
            WorkerConfig = config,
            Folder = subFolder
        };
    }

    /// <summary>
    /// The checks run in order: the folder exists, all listed files exist, the YAML parses to a
    /// non-null object, and the required fields are present. The first failure returns its message
    /// and a null config, and every missing file is named in one comma-separated message.
    /// </summary>
    public static (bool Available, string Error, WorkerConfig WorkerConfig) ContainsRecognizer(string folder)
    {
        if (!Directory.Exists(folder))
        {
            return (false, "Folder does not exist: " + folder, null);
        }

        var missingFiles = new List<string>();
        foreach (var file in modelFiles)
        {
            var fullPath = Path.Join(folder, file);
            if (!File.Exists(fullPath))
            {
                missingFiles.Add(fullPath);
            }
        }

        if (missingFiles.Count != 0)
        {
            return (false, "Missing files: " + string.Join(", ", missingFiles), null);
        }

        try
        {
            var modelConfigYamlFile = Path.Join(folder, "worker_config.yaml");
            var yaml = File.ReadAllText(modelConfigYamlFile, System.Text.Encoding.UTF8);
            var workerConfigModel = Deserialize(yaml);
            // An empty YAML document deserializes to null rather than throwing, hence the hint in
            // the message.
            if (workerConfigModel == null)
            {
                return (false, "Failed to load " + modelConfigYamlFile + ": Is it an empty file?", null);
            }
            // An absent id key leaves Guid.Empty and fails this check, as does a missing decoder
            // section.
            if (string.IsNullOrWhiteSpace(workerConfigModel.Tag) || 
                workerConfigModel.Id == System.Guid.Empty || 
                string.IsNullOrWhiteSpace(workerConfigModel.FriendlyName) || 
                workerConfigModel.Decoder == null)
            {
                return (false, "Failed to load " + modelConfigYamlFile + ": File contains missing fields.", null);
            }

            return (true, null, workerConfigModel);
        }
        catch (System.Exception e)
        {
            // Read and parse errors, including malformed YAML, become a failure result carrying
            // the exception text instead of propagating to the caller.
            return (false, $"Failed to load {Path.Join(folder, "worker_config.yaml")}: {e}", null);
        }
    }

    /// <summary>
    /// A single permit means at most one thread deserializes at a time; the wait blocks
    /// synchronously.
    /// </summary>
    static readonly SemaphoreSlim deserializerLock = new(1, 1);
    private static WorkerConfig Deserialize(string content)
    {
        // Note: DeserializerBuilder seems to have have problems with multi-threaded use
        deserializerLock.Wait();
        try
        {
            // A new deserializer is built for each call; IgnoreUnmatchedProperties lets the YAML
            // contain keys that WorkerConfig does not map.
            var deserializer = new DeserializerBuilder().IgnoreUnmatchedProperties().Build();
            return deserializer.Deserialize<WorkerConfig>(content);
        }
        finally
        {
            deserializerLock.Release();
        }
    }
}

/// <summary>
/// Maps worker_config.yaml, and the YamlMember aliases bind the kebab-case keys to these
/// properties.
/// </summary>
public class WorkerConfig
{
    [YamlMember(Alias = "id")]
    public System.Guid Id { get; set; }

    [YamlMember(Alias = "friendly-name")]
    public string FriendlyName { get; set; }

    [YamlMember(Alias = "friendly-description")]
    public string FriendlyDescription { get; set; }

    [YamlMember(Alias = "language")]
    public string Language { get; set; }

    [YamlMember(Alias = "creation-date")]
    public string CreationDate { get; set; }

    [YamlMember(Alias = "tag")]
    public string Tag { get; set; }

    [YamlMember(Alias = "decoder")]
    public WorkerConfigDecoder Decoder { get; set; }
}

/// <summary>
/// Settings from the nested decoder section; numeric and boolean keys left out of the file keep 0
/// and false.
/// </summary>
public class WorkerConfigDecoder
{
    [YamlMember(Alias = "model")]
    public string Model { get; set; }
    [YamlMember(Alias = "word-syms")]
    public string WordSymbols { get; set; }
    [YamlMember(Alias = "fst")]
    public string Fst { get; set; }
    [YamlMember(Alias = "mfcc-config")]
    public string MfccConfig { get; set; }
    [YamlMember(Alias = "ivector-extraction-config")]
    public string IVectorExtractionConfig { get; set; }
    [YamlMember(Alias = "max-active")]
    public float MaxActive { get; set; }
    [YamlMember(Alias = "beam")]
    public float Beam { get; set; }
    [YamlMember(Alias = "lattice-beam")]
    public float LatticeBeam { get; set; }
    [YamlMember(Alias = "acoustic-scale")]
    public float AcousticScale { get; set; }
    [YamlMember(Alias = "do-endpointing")]
    public bool DoEndpointing { get; set; }
    [YamlMember(Alias = "endpoint-silence-phones")]
    public string EndpointSilencePhones { get; set; }
    [YamlMember(Alias = "traceback-period-in-secs")]
    public float TracebackPeriodInSecs { get; set; }
    [YamlMember(Alias = "chunk-length-in-secs")]
    public float ChunkLengthInSecs { get; set; }
    [YamlMember(Alias = "num-nbest")]
    public int NumNbest { get; set; }
    [YamlMember(Alias = "frame-subsampling-factor")]
    public int FrameSubsamplingFactor { get; set; }
}
