/*
 * Record that serializes an artifact's key, hash and byte size to JSON.
 */
using System.Text.Json.Serialization;

namespace FendaLor.Manifests;

public sealed record ArtifactRef(
    [property: JsonPropertyName("key")] string Key,
    [property: JsonPropertyName("hash")] string Hash,
    [property: JsonPropertyName("size")] long Size
);
