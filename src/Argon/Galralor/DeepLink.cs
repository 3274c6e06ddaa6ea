using System.Runtime.CompilerServices;
using System.Text;
using FendaLor.State;

namespace Argon.Galralor;

/// <summary>
/// Handling of the argon:// deep links, passed on to the app through a
/// mailbox file and the app's pid file.
/// </summary>
public static class DeepLink
{
    public const string Scheme = "argon";
    /// <summary>
    /// Lives beside the app's pid file; the app reads pending links from here.
    /// </summary>
    private const string MailboxFileName = "pending-deeplinks.txt";
    private const string AppPidFileName = "app.pid";

    /// <summary>
    /// One line into the deep-link log beside the install's state.
    /// </summary>
    public static void Write(string line) => AppendLine(Path.Combine(GalralorSettings.Root, "deeplink.log"), line);

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AppendLine(string file, string line)
    {
        // Each line is an ISO-8601 UTC timestamp, a tab, then the text, written under the file
        // lock so concurrent writers don't interleave.
        FendaLor.Engine.FileLocks.AppendAllText(file,
            DateTime.UtcNow.ToString("o") + "\t" + line + Environment.NewLine, Encoding.UTF8);
    }
}
