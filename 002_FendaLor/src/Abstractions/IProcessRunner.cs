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
