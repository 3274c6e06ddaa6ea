using System.IO.Compression;
using System.Text;
using FendaLor.Abstractions;
using Serilog;

namespace FendaLor.Engine;

/// <summary>
/// Builds the engine's loggers: a shared rolling file under the given log path, or the global
/// Serilog logger when no path is given.
/// </summary>
public static class LoggingSetup
{
    public static ILogger Create(string? logPath = null) =>
        logPath is null
            ? Log.Logger
            : new LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.File(logPath, shared: true, rollingInterval: RollingInterval.Day, retainedFileCountLimit: 7)
                .CreateLogger();
}

/// <summary>
/// The real UTC wall clock.
/// </summary>
public sealed class SystemClock : IClock
{
    public DateTimeOffset UtcNow => DateTimeOffset.UtcNow;
}

/// <summary>
/// The archive extractor for the host: release archives are zip files on every platform.
/// </summary>
public static class DefaultExtractors
{
    public static IArchiveExtractor ForHost() => new ZipArchiveExtractor();

    private sealed class ZipArchiveExtractor : IArchiveExtractor
    {
        public async Task ExtractAsync(string archivePath, string destinationDir, CancellationToken ct = default)
        {
            Directory.CreateDirectory(destinationDir);
            await ZipFile.ExtractToDirectoryAsync(archivePath, destinationDir, overwriteFiles: true, ct)
                .ConfigureAwait(false);
        }
    }
}

/// <summary>
/// Appends to files shared by several writers of this process, one writer at a time.
/// </summary>
public static class FileLocks
{
    private static readonly object Gate = new();

    public static void AppendAllText(string path, string text, Encoding encoding)
    {
        lock (Gate)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
            File.AppendAllText(path, text, encoding);
        }
    }
}
