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
}
