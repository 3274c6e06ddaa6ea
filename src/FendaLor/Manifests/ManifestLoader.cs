/*
 * Each method deserializes with the source-generated GalralorJsonContext type info for its
 * manifest type. A JSON null literal yields null, which becomes an InvalidDataException naming the
 * kind, while malformed JSON throws the serializer's JsonException.
 */
using System.Text.Json;

namespace FendaLor.Manifests;

/// <summary>
/// Parses manifest bytes as fetched from a mirror; bytes that hold no manifest throw.
/// </summary>
public static class ManifestLoader
{
    public static ConfigManifest ConfigManifest(byte[] json) =>
        JsonSerializer.Deserialize(json, GalralorJsonContext.Default.ConfigManifest) ?? throw Empty(nameof(ConfigManifest));

    public static ReleaseManifest ReleaseManifest(byte[] json) =>
        JsonSerializer.Deserialize(json, GalralorJsonContext.Default.ReleaseManifest) ?? throw Empty(nameof(ReleaseManifest));

    public static BootstrapperManifest BootstrapperManifest(byte[] json) =>
        JsonSerializer.Deserialize(json, GalralorJsonContext.Default.BootstrapperManifest) ?? throw Empty(nameof(BootstrapperManifest));

    private static InvalidDataException Empty(string kind) => new($"The {kind} document is empty.");
}
