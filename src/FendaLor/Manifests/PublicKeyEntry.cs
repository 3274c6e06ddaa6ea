/*
 * JSON record giving a public key's id, algorithm name and key string.
 */
using System.Text.Json.Serialization;

namespace FendaLor.Manifests;

public sealed record PublicKeyEntry(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("alg")] string Alg,
    [property: JsonPropertyName("key")] string Key
);
