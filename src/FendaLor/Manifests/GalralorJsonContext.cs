using System.Text.Json.Serialization;

namespace FendaLor.Manifests;

[JsonSourceGenerationOptions(
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    WriteIndented = false)]
[JsonSerializable(typeof(ReleaseManifest))]
[JsonSerializable(typeof(PackageManifest))]
[JsonSerializable(typeof(LocalInstallState))]
[JsonSerializable(typeof(BootstrapperManifest))]
[JsonSerializable(typeof(InstallerRuntimeConfig))]
[JsonSerializable(typeof(GalralorProjectConfig))]
[JsonSerializable(typeof(ConfigManifest))]
public partial class GalralorJsonContext : JsonSerializerContext { }
