using System.Buffers;
using System.Runtime.CompilerServices;
using FendaLor.State;

namespace Argon.Galralor;

/// <summary>
/// Argon.app process control around install actions: finds the running
/// processes for an install and waits for them to exit.
/// </summary>
public static class AppProcess
{
    /// <summary>
    /// Any exception from the action is caught and written to the deep-link log, so a failed step
    /// never stops the install action it runs inside.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void TryDo(Action action)
    {
        // Only the message is logged, not the stack trace.
        try { action(); }
        catch (Exception ex) { DeepLink.Write($"AppProcess: TryDo failed: {ex.Message}"); }
    }
}
