// Stand-in for the engine's logging (Brutal.Logging): writes each message with its level to the console's error stream.
namespace Brutal.Logging;

public static class DefaultCategory
{
    public static readonly Logger Log = new();
}

public class Logger
{
    public void Debug(string message) => Write("DEBUG", message);
    public void Info(string message) => Write("INFO", message);
    public void Warning(string message) => Write("WARNING", message);

    private static void Write(string level, string message) => Console.Error.WriteLine($"[{level}] {message}");
}
