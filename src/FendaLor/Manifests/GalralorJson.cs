/*
 * Serializes the three manifest kinds to JSON through one shared options instance, so every
 * manifest written this way has the same indented layout.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using FendaLor;

namespace FendaLor.Manifests;

public static class GalralorJson
{
    public static JsonSerializerOptions Default { get; } = new()
    {
        WriteIndented = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    public static string ToJson(this ReleaseManifest manifest) => JsonSerializer.Serialize(manifest, Default);
    public static string ToJson(this BootstrapperManifest manifest) => JsonSerializer.Serialize(manifest, Default);
    public static string ToJson(this ConfigManifest manifest) => JsonSerializer.Serialize(manifest, Default);
}
