/*
 * JSON record for a mirror host; when omitted, regions stay null, priority is 0 and scheme is
 * "https".
 */
using System.Text.Json.Serialization;

namespace FendaLor.Manifests;

public sealed record MirrorEntry(
    [property: JsonPropertyName("host")] string Host,
    [property: JsonPropertyName("regions")] List<string>? Regions = null,
    [property: JsonPropertyName("priority")] int Priority = 0,
    [property: JsonPropertyName("scheme")] string Scheme = "https"
);
