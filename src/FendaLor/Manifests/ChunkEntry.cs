/*
 * JSON record pairing a chunk's hash with its int size.
 */
using System.Text.Json.Serialization;

namespace FendaLor.Manifests;

public sealed record ChunkEntry(
    [property: JsonPropertyName("hash")] string Hash,
    [property: JsonPropertyName("size")] int Size
);
