/*
 * JSON record of a file's path, hash, long size and regions, with an exec flag that defaults to
 * false.
 */
using System.Text.Json.Serialization;

namespace FendaLor.Manifests;

public sealed record FileEntry(
    [property: JsonPropertyName("path")] string Path,
    [property: JsonPropertyName("hash")] string Hash,
    [property: JsonPropertyName("size")] long Size,
    [property: JsonPropertyName("regions")] List<RegionEntry> Regions,
    [property: JsonPropertyName("exec")] bool Exec = false
);
