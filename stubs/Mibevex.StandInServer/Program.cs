// Stand-in for the Mibevex Sun master server (see StandInServer.cs): the program.
// dotnet run --project stubs/Mibevex.StandInServer -- 5080

using System.Globalization;

namespace Mibevex.StandInServer;

public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        if (args.Length < 1 || !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out var port) || port > 65535)
        {
            Console.Error.WriteLine("Usage: Mibevex.StandInServer <port>");
            return 2;
        }
        await using var app = await StandInServer.StartAsync(port, new StandInOptions { MinimumLogLevel = LogLevel.Information });
        Console.WriteLine($"Mibevex Sun stand-in server listening on {app.GetBaseAddress()} (Ctrl+C stops it)");
        await app.WaitForShutdownAsync();
        return 0;
    }
}
