namespace FendaLor.Abstractions;

/// <summary>
///     Launcher-agnostic process start.
/// </summary>
public interface IProcessRunner
{
    /// <summary>
    /// Returns an int whose meaning is set by the implementation.
    /// </summary>
    int  Start(ProcessStartSpec spec);
}

/// <summary>
/// What to start: the program, its arguments and an optional working directory.
/// </summary>
public sealed record ProcessStartSpec(string FileName, IReadOnlyList<string> Args, string? WorkingDir = null);
