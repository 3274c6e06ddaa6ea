namespace FendaLor.Crypto;

using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using FendaLor.Manifests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;

/// <summary>Manifest signing primitive.</summary>
public static class ManifestSigning
{
    /// <summary>
    /// Identifier naming the Ed25519 signature scheme.
    /// </summary>
    public const string Algorithm = "ed25519";

    /// <summary>Makes a new Ed25519 key pair: 32-byte private and public keys.</summary>
    public static (byte[] PrivateKey, byte[] PublicKey) GenerateKeyPair()
    {
        var key = new Ed25519PrivateKeyParameters(new SecureRandom());
        return (key.GetEncoded(), key.GeneratePublicKey().GetEncoded());
    }

    /// <summary>
    /// Signs a manifest's JSON. What is signed is the manifest without its "signature" field,
    /// written compactly, so the envelope can then be put into the manifest.
    /// </summary>
    public static SignatureEnvelope Sign(string manifestJson, string keyId, byte[] privateKey)
    {
        var signer = new Ed25519Signer();
        signer.Init(true, new Ed25519PrivateKeyParameters(privateKey, 0));
        byte[] payload = Payload(Parse(Encoding.UTF8.GetBytes(manifestJson)));
        signer.BlockUpdate(payload, 0, payload.Length);
        return new SignatureEnvelope(keyId, Algorithm, Convert.ToBase64String(signer.GenerateSignature()));
    }

    /// <summary>
    /// Checks a manifest's signature against the pinned keys; throws when it is missing, made with
    /// a key that is not pinned, or does not match.
    /// </summary>
    public static void Verify(byte[] manifestJson, IReadOnlyDictionary<string, byte[]> pinnedKeys)
    {
        JsonObject manifest = Parse(manifestJson);
        var envelope = manifest["signature"]?.Deserialize<SignatureEnvelope>()
            ?? throw new InvalidDataException("Manifest is not signed.");
        if (envelope.Alg != Algorithm)
            throw new InvalidDataException($"Manifest signature algorithm '{envelope.Alg}' is not {Algorithm}.");
        if (!pinnedKeys.TryGetValue(envelope.KeyId, out byte[]? publicKey))
            throw new InvalidDataException($"Manifest is signed with key '{envelope.KeyId}', which is not pinned.");

        var verifier = new Ed25519Signer();
        verifier.Init(false, new Ed25519PublicKeyParameters(publicKey, 0));
        byte[] payload = Payload(manifest);
        verifier.BlockUpdate(payload, 0, payload.Length);
        if (!verifier.VerifySignature(Convert.FromBase64String(envelope.Sig)))
            throw new InvalidDataException($"Manifest signature does not match key '{envelope.KeyId}'.");
    }

    private static JsonObject Parse(byte[] json) =>
        JsonNode.Parse(json) as JsonObject ?? throw new InvalidDataException("Manifest is not a JSON object.");

    private static byte[] Payload(JsonObject manifest)
    {
        manifest.Remove("signature");
        return Encoding.UTF8.GetBytes(manifest.ToJsonString());
    }
}
