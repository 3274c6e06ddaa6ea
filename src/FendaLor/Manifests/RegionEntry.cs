/*
 * JSON record naming a chunk by string, with an int offset and length.
 */
using System.Text.Json.Serialization;

namespace FendaLor.Manifests;

public sealed record RegionEntry(
    [property: JsonPropertyName("chunk")] string Chunk,
    [property: JsonPropertyName("offset")] int Offset,
    [property: JsonPropertyName("length")] int Length
);
