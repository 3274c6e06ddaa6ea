namespace FendaLor.Process;

/// <summary>
/// Where the running program lives: its macOS bundle and its executable.
/// </summary>
public static class AppHost
{
    /// <summary>
    /// Name the bootstrapper bundle has on disk; the swap keeps its old copy beside it under this
    /// name plus ".old".
    /// </summary>
    public const string MacCardinalBundleName = "FendaLor.app";

    /// <summary>
    /// The .app folder that holds the running executable, or null when it runs outside a bundle.
    /// </summary>
    public static string? MacBundlePath
    {
        get
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir is not null; dir = dir.Parent)
                if (dir.Name.EndsWith(".app", StringComparison.OrdinalIgnoreCase))
                    return dir.FullName;
            return null;
        }
    }

    /// <summary>
    /// The running executable's path; after a bundle swap the same path names the new copy.
    /// </summary>
    public static string StableExecutablePath => Environment.ProcessPath!;

    public static bool TrySetExecutableFlag(string path)
    {
        if (OperatingSystem.IsWindows()) return false;
        try
        {
            File.SetUnixFileMode(path, File.GetUnixFileMode(path)
                | UnixFileMode.UserExecute | UnixFileMode.GroupExecute | UnixFileMode.OtherExecute);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
