namespace FendaLor.Crypto;

using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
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
}
