/*
 * Builds a Serilog logger that takes its settings from configuration, adds log context properties,
 * and writes to a file and the console with one template.
 */
using Microsoft.Extensions.Configuration;
using Serilog;
using Serilog.Core;
using System;

namespace Mibevex.SunWin.Init;

public class ConfigLogger
{
  public static Logger SetupLogger(IConfigurationRoot configuration, string logfile)
  {
    // The file sink is capped at 1073741824 bytes (1 GiB), with a limit of 31 retained files.
    var logger = new LoggerConfiguration()
            .ReadFrom.Configuration(configuration)
            .Enrich.FromLogContext()
            .WriteTo.File(logfile,
                outputTemplate: "{Timestamp} [{Level:u3}] ({SourceContext}) {Message:lj}{NewLine}{Exception}",
                fileSizeLimitBytes: 1073741824,
                retainedFileCountLimit: 31)
            .WriteTo.Console(outputTemplate: "{Timestamp} [{Level:u3}] ({SourceContext}) {Message:lj}{NewLine}{Exception}")
            .CreateLogger();
    return logger;
  }
}
