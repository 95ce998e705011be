/*
 * Builds configuration from appsettings.json, then appsettings.Release.json when it sits next to
 * the executable, then command-line arguments. Later sources override earlier ones for the same
 * key.
 */
using Microsoft.Extensions.Configuration;
using System.IO;

namespace Mibevex.SunWin.Init;

public class ConfigConfigurations
{
    public static IConfigurationRoot SetupConfiguration(string[] args)
    {
        // Without the optional flag, a missing appsettings.json makes Build throw.
        var builder = new ConfigurationBuilder().AddJsonFile("appsettings.json");
        var releaseConfigurationFile = "appsettings.Release.json";
        // Only if the file actually exists
        if (File.Exists(Path.Combine(AppContext.BaseDirectory, releaseConfigurationFile)))
        {
            builder.AddJsonFile(releaseConfigurationFile);
        }
        return builder.AddCommandLine(args)
            .Build();
    }
}
