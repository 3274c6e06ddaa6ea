/*
 * Derives every per-install file and folder location from one root, with optional overrides for
 * the control folder and the bootstrapper executable. Each path is recomputed on every read, and
 * EnsureControlDirs creates the control, journal, cache, package-cache, updates and logs folders.
 */
namespace FendaLor.State;

public sealed class InstallPaths : ISystemPaths
{
    private readonly string? _controlDirOverride;
    private readonly string? _bootstrapperPathOverride;
    private readonly string _bootstrapperExeName;
    private readonly string _bootstrapperFileName;

    public string Root { get; }
    public string BootstrapperFileName => _bootstrapperFileName;

    public InstallPaths(string root, string bootstrapperFileName = "bootstrapper.exe",
        string? controlDir = null, string? bootstrapperPath = null)
    {
        // A relative root is resolved against the current directory once, here; for example, root
        // "C:\Game" gives ControlDir "C:\Game\.galralor" and StateFile
        // "C:\Game\.galralor\state.json".
        Root = Path.GetFullPath(root);
        _controlDirOverride = controlDir;
        _bootstrapperPathOverride = bootstrapperPath;
        _bootstrapperFileName = bootstrapperFileName;
        // Only the last path segment is kept, so "tools/boot.exe" makes BootstrapperExe end in
        // "boot.exe" inside the control folder's bootstrapper directory.
        _bootstrapperExeName = Path.GetFileName(bootstrapperFileName);
    }

    public string ControlDir => _controlDirOverride ?? Path.Combine(Root, ".galralor");
    public string StateFile => Path.Combine(ControlDir, "state.json");
    public string StateBackupFile => Path.Combine(ControlDir, "state.json.bak");
    public string JournalDir => Path.Combine(ControlDir, "journal");
    public string CacheDir => Path.Combine(ControlDir, "cache");
    public string LockFile => Path.Combine(ControlDir, "install.lock");
    public string LogPath => Path.Combine(ControlDir, "logs", "galralor.log");
    /// <summary>The install's state folder is its root.</summary>
    public string State => Root;
    public string BootstrapperExe => _bootstrapperPathOverride ?? Path.Combine(ControlDir, "bootstrapper", _bootstrapperExeName);
    /// <summary>
    /// With an override path, the new and old copies sit in the same folder as the overridden
    /// executable; otherwise they sit in ControlDir/bootstrapper.
    /// </summary>
    public string BootstrapperNew => _bootstrapperPathOverride is null
        ? Path.Combine(ControlDir, "bootstrapper", "bootstrapper.new.exe")
        : Path.Combine(Path.GetDirectoryName(_bootstrapperPathOverride)!, "bootstrapper.new.exe");
    public string BootstrapperOld => _bootstrapperPathOverride is null
        ? Path.Combine(ControlDir, "bootstrapper", "bootstrapper.old.exe")
        : Path.Combine(Path.GetDirectoryName(_bootstrapperPathOverride)!, "bootstrapper.old.exe");

    public void EnsureControlDirs()
    {
        Directory.CreateDirectory(ControlDir);
        Directory.CreateDirectory(JournalDir);
        Directory.CreateDirectory(CacheDir);
        // CreateDirectory also builds missing parents, and '/' is accepted as a separator on both
        // Windows and Unix.
        Directory.CreateDirectory(CacheDir + "/packages");
        Directory.CreateDirectory(Path.Combine(ControlDir, "updates"));
        Directory.CreateDirectory(Path.Combine(ControlDir, "logs"));
    }
}
