/*
 * Undoes journaled file operations after an interrupted transaction and counts the outcomes in a
 * RecoveryReport. The undo and folder-removal helpers swallow every exception, so one failing file
 * does not stop the rest.
 */
using System.IO;
using System.Text.Json;
using FendaLor.Integrity;
using FendaLor.Manifests;
using FendaLor.State;
using Serilog;

namespace FendaLor.Transaction;

public sealed record RecoveryReport(int Completed, int RolledBack, int Discarded)
{
    /// <summary>
    /// True when any count is positive; zero or negative counts all give false.
    /// </summary>
    public bool DidAnything => Completed > 0 || RolledBack > 0 || Discarded > 0;
}

public sealed class RecoveryService
{
    private readonly FendaLor.State.InstallPaths _paths;
    private readonly StateStore _state;
    private readonly ILogger _log;

    public RecoveryService(FendaLor.State.InstallPaths paths, StateStore state, ILogger? log = null)
    {
        _paths = paths;
        _state = state;
        _log = (log ?? Serilog.Log.Logger).ForContext<RecoveryService>();
    }

    private static void Rollback(TransactionJournal journal)
    {
        // Walks operations from last to first, so ops A, B, C are undone as C, B, A. A target with
        // no backup on disk is deleted and stays absent.
        for (var i = journal.Operations.Count - 1; i >= 0; i--)
        {
            var op = journal.Operations[i];
            try
            {
                IoAtomic.DeleteIfExists(op.TargetPath);
                if (op.BackupPath is not null && File.Exists(op.BackupPath))
                    IoAtomic.CopyAtomic(op.BackupPath, op.TargetPath);
            }
            catch
            {
                // best-effort
            }
        }
    }

    private static void SafeDeleteDir(string dir)
    {
        try
        {
            Directory.Delete(dir, recursive: true);
        }
        catch
        {
            // best-effort
        }
    }
}
