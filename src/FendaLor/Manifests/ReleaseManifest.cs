using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FendaLor.Manifests;

/// <summary>
/// Represents a hook definition from a package manifest.
/// </summary>
public sealed record HookDef(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("kind")] string Kind,
    [property: JsonPropertyName("query")] string? Query = null,
    [property: JsonPropertyName("origin")] string? Origin = null,
    [property: JsonPropertyName("target")] string? Target = null,
    [property: JsonPropertyName("over")] bool Override = false);

/// <summary>
/// Represents a package manifest that describes what a package contains.
/// </summary>
public sealed record PackageManifest(
    [property: JsonPropertyName("schemaVersion")] int SchemaVersion,
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("version")] string Version,
    [property: JsonPropertyName("targetRoot")] string TargetRoot,
    [property: JsonPropertyName("chunks")] List<ChunkEntry> Chunks,
    [property: JsonPropertyName("files")] List<FileEntry> Files,
    [property: JsonPropertyName("hooks")] List<HookDef> Hooks);

/// <summary>
/// A reference to a package within a release, including its manifest artifact.
/// </summary>
public sealed record PackageRef(
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("version")] string Version,
    [property: JsonPropertyName("required")] bool Required,
    [property: JsonPropertyName("deps")] List<string> Deps,
    [property: JsonPropertyName("manifest")] ArtifactRef Manifest);

/// <summary>
/// A signed bootstrapper manifest for a channel.
/// </summary>
public sealed record BootstrapperManifest(
    [property: JsonPropertyName("schemaVersion")] int SchemaVersion,
    [property: JsonPropertyName("channel")] string Channel,
    [property: JsonPropertyName("seq")] long Seq,
    [property: JsonPropertyName("version")] string Version,
    [property: JsonPropertyName("createdAt")] string CreatedAt,
    [property: JsonPropertyName("full")] ArtifactRef Full,
    [property: JsonPropertyName("signature")] SignatureEnvelope? Signature = null,
    [property: JsonPropertyName("macFull")] ArtifactRef? MacFull = null);

/// <summary>
/// A launch specification within a release manifest.
/// </summary>
public sealed record LaunchSpec(
    [property: JsonPropertyName("bin")] string Bin,
    [property: JsonPropertyName("args")] List<string> Args,
    [property: JsonPropertyName("workingDir")] string? WorkingDir = null);

/// <summary>
/// A monolith artifact reference within a release manifest (app bundle).
/// </summary>
public sealed record MonolithRef(
    [property: JsonPropertyName("artifact")] ArtifactRef Artifact,
    [property: JsonPropertyName("bundleName")] string BundleName,
    [property: JsonPropertyName("version")] string Version);

/// <summary>
/// Represents a signed, sequenced release manifest that coordinates a coherent set of packages.
/// Supports both packaged and monolith release models.
/// </summary>
public sealed record ReleaseManifest(
    [property: JsonPropertyName("schemaVersion")] int SchemaVersion,
    [property: JsonPropertyName("channel")] string Channel,
    [property: JsonPropertyName("releaseSeq")] long ReleaseSeq,
    [property: JsonPropertyName("releaseId")] string ReleaseId,
    [property: JsonPropertyName("createdAt")] string CreatedAt,
    [property: JsonPropertyName("packages")] List<PackageRef> Packages,
    [property: JsonPropertyName("launch")] LaunchSpec? Launch = null,
    [property: JsonPropertyName("bootstrapper")] LegacyBootstrapperRef? Bootstrapper = null,
    [property: JsonPropertyName("signature")] SignatureEnvelope? Signature = null,
    [property: JsonPropertyName("macApp")] MonolithRef? MacApp = null,
    [property: JsonPropertyName("macLaunch")] LaunchSpec? MacLaunch = null);

/// <summary>
/// A legacy bootstrapper reference within a release manifest.
/// </summary>
public sealed record LegacyBootstrapperRef(
    [property: JsonPropertyName("version")] string Version,
    [property: JsonPropertyName("full")] ArtifactRef Full);
