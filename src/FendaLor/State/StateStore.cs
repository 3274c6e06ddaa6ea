using System.IO.Compression;
using System.Text.Json;
using FendaLor.Integrity;
using FendaLor.Manifests;
using FendaLor.Versioning;

namespace FendaLor.State;

/// <summary>
/// Reads and writes install state under the paths it was given.
/// </summary>
public sealed class StateStore
{
    private readonly InstallPaths _paths;

    public StateStore(InstallPaths paths) => _paths = paths;

    /// <summary>
    /// The saved state, or a new one when nothing was saved yet.
    /// </summary>
    public LocalInstallState Load() =>
        File.Exists(_paths.StateFile)
            ? JsonSerializer.Deserialize(File.ReadAllBytes(_paths.StateFile), GalralorJsonContext.Default.LocalInstallState)
              ?? new LocalInstallState()
            : new LocalInstallState();

    /// <summary>
    /// Writes the state beside the state file, then swaps it in; the previous file becomes the
    /// backup.
    /// </summary>
    public void Save(LocalInstallState state)
    {
        string staged = _paths.StateFile + ".new";
        Directory.CreateDirectory(_paths.ControlDir);
        File.WriteAllBytes(staged, JsonSerializer.SerializeToUtf8Bytes(state, GalralorJsonContext.Default.LocalInstallState));
        IoAtomic.ReplaceAtomic(_paths.StateFile, staged, _paths.StateBackupFile);
    }
}
