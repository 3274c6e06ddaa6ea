/*
 * JSON shapes for local install state: a mutable class holding channel, release and bootstrapper
 * details plus installed packages keyed by string, each recording name, version, manifest hash and
 * an optional manifest.
 */
using System.Text.Json.Serialization;

namespace FendaLor.Manifests;

public sealed record InstalledPackage(
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("version")] string Version,
    [property: JsonPropertyName("manifestHash")] string ManifestHash,
    [property: JsonPropertyName("manifest")] PackageManifest? Manifest = null
);

public sealed class LocalInstallState
{
    /// <summary>
    /// The defaults of 1 and "stable" hold for new instances and for JSON that omits these
    /// properties.
    /// </summary>
    [JsonPropertyName("schemaVersion")]
    public int SchemaVersion { get; set; } = 1;
    
    [JsonPropertyName("channel")]
    public string Channel { get; set; } = "stable";
    
    [JsonPropertyName("releaseSeq")]
    public long ReleaseSeq { get; set; }
    
    [JsonPropertyName("releaseId")]
    public string? ReleaseId { get; set; }
    
    [JsonPropertyName("bootstrapperVersion")]
    public string? BootstrapperVersion { get; set; }
    
    [JsonPropertyName("packages")]
    public Dictionary<string, InstalledPackage> Packages { get; set; } = new();
}
