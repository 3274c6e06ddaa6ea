/*
 * Defines two JSON records: a runtime config that Load reads from installer.json in the program's
 * base directory through the GalralorJsonContext type metadata, and a config manifest listing
 * mirrors, channels, public keys and a minimum bootstrapper string.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FendaLor.Manifests;

/// <summary>
/// Load throws InvalidDataException only when deserialization returns null, as for a file holding
/// the literal null.
/// </summary>
public sealed record InstallerRuntimeConfig(
    [property: JsonPropertyName("seedHosts")] List<string> SeedHosts,
    [property: JsonPropertyName("pinnedKeys")] Dictionary<string, string> PinnedKeys,
    [property: JsonPropertyName("bootstrapperFileName")] string BootstrapperFileName,
    [property: JsonPropertyName("defaultChannel")] string DefaultChannel,
    [property: JsonPropertyName("scheme")] string Scheme
)
{
    /// <summary>Reads installer.json beside the running program.</summary>
    public static InstallerRuntimeConfig Load() =>
        JsonSerializer.Deserialize(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "installer.json")),
            GalralorJsonContext.Default.InstallerRuntimeConfig)
        ?? throw new InvalidDataException("installer.json holds no runtime config.");
}

/// <summary>
/// Signature defaults to null when absent, and Seq, set outside the constructor, stays 0 when
/// omitted.
/// </summary>
public sealed record ConfigManifest(
    [property: JsonPropertyName("schemaVersion")] int SchemaVersion,
    [property: JsonPropertyName("mirrors")] List<MirrorEntry> Mirrors,
    [property: JsonPropertyName("channels")] Dictionary<string, string> Channels,
    [property: JsonPropertyName("publicKeys")] List<PublicKeyEntry> PublicKeys,
    [property: JsonPropertyName("minBootstrapper")] string MinBootstrapper,
    [property: JsonPropertyName("signature")] SignatureEnvelope? Signature = null
)
{
    /// <summary>Publication number; the publisher files each config under it.</summary>
    [JsonPropertyName("seq")]
    public long Seq { get; init; }
}
