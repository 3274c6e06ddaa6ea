/*
 * JSON record carrying a signature string with its key id and algorithm.
 */
using System.Text.Json.Serialization;

namespace FendaLor.Manifests;

public sealed record SignatureEnvelope(
    [property: JsonPropertyName("keyId")] string KeyId,
    [property: JsonPropertyName("alg")] string Alg,
    [property: JsonPropertyName("sig")] string Sig
);
