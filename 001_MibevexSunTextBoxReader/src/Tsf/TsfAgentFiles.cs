using System.IO;
using Microsoft.Extensions.Logging;

namespace Mibevex.Sun.TextBoxReader.Tsf;

/// <summary>
/// The Text Services Framework agent: a text service DLL (32- and 64-bit) that Windows loads into
/// each application using TSF, and that connects back to the client through TsfAgentHost's pipe.
/// As with the IAccessible2 proxies, the DLLs shipped next to the executable are copied into the
/// work folder once, so the copies other processes hold loaded never lock the install folder.
/// </summary>
public class TsfAgentFiles
{
    public const string Agent32FileName = "TsfAgent32.dll";
    public const string Agent64FileName = "TsfAgent64.dll";

    /// <summary>
    /// The name of the pipe the agents connect to.
    /// </summary>
    public string PipeName { get; }

    public string AgentFolder { get; }

    public string Agent32File => Path.Combine(AgentFolder, Agent32FileName);

    public string Agent64File => Path.Combine(AgentFolder, Agent64FileName);

    /// <summary>
    /// True when at least one agent DLL is in place, so applications can load an agent.
    /// </summary>
    public bool IsAvailable => File.Exists(Agent32File) || File.Exists(Agent64File);

    public TsfAgentFiles(ILogger<TsfAgentFiles> logger)
        : this(logger,
            AppContext.BaseDirectory,
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Mibevex SUN", "App data", "TsfAgent"),
            "Mibevex.Sun.TsfAgent." + Environment.UserName)
    {
    }

    public TsfAgentFiles(ILogger<TsfAgentFiles> logger, string sourceFolder, string agentFolder, string pipeName)
    {
        AgentFolder = agentFolder;
        PipeName = pipeName;

        foreach (var fileName in new[] { Agent32FileName, Agent64FileName })
        {
            var source = Path.Combine(sourceFolder, fileName);
            var target = Path.Combine(agentFolder, fileName);
            if (!File.Exists(source) || File.Exists(target))
            {
                continue;
            }
            try
            {
                Directory.CreateDirectory(agentFolder);
                File.Copy(source, target);
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Could not copy the Text Services Framework agent {File}", fileName);
            }
        }

        if (!IsAvailable)
        {
            logger.LogInformation("No Text Services Framework agent is installed in {Folder}", agentFolder);
        }
    }
}
