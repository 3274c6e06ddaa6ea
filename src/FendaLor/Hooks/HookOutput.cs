namespace FendaLor.Hooks;

/// <summary>
/// Represents the output of a hook: a relative file path and its content.
/// </summary>
public sealed record HookOutput(string RelativePath, byte[] Content);
