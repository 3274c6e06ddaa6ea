using System.Runtime.CompilerServices;
using FendaLor.Manifests;
using FendaLor.State;

namespace Argon.Galralor;

/// <summary>
/// macOS path constants for the installer.
/// </summary>
public static class GalralorSettings
{
    /// <summary>
    /// Loaded once, the first time this class is used; every property below reads the same config
    /// for the whole process.
    /// </summary>
    private static readonly InstallerRuntimeConfig Runtime = InstallerRuntimeConfig.Load();

    /// <summary>
    /// First-contact update hosts, exposed read-only.
    /// </summary>
    public static IReadOnlyList<string> SeedHosts => Runtime.SeedHosts;
    private static string Home =>
        Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

    /// <summary>
    /// Uses the active session's paths when one is set, otherwise the default state paths, so Root
    /// can change after a session starts.
    /// </summary>
    private static ISystemPaths Sys => GalralorSession.Current?.Paths ?? StatePaths.Default;

    /// <summary>
    /// Derived on each read, never cached, so it follows the current session.
    /// </summary>
    public static string Root => Path.Combine(Sys.State, "Installer");

    public static string MacBootstrapperBundle => Path.Combine(Root, "Argon.Installer.Mac.app");

    public static string BootstrapperFileName => "Galralor.Bootstrapper.exe";
    /// <summary>
    /// An install is detected by the presence of the copied bootstrapper bundle itself.
    /// </summary>
    public static string InstallProbePath => MacBootstrapperBundle;

    /// <summary>
    /// An empty or whitespace channel in the config falls back to "stable".
    /// </summary>
    public static string Channel =>
        string.IsNullOrWhiteSpace(Runtime.DefaultChannel) ? "stable" : Runtime.DefaultChannel;
}
