/*
 * Applies journaled file operations and removes a transaction's scratch folders, which are the
 * same staged/ and backup/ paths StagingArea builds for its id.
 */
using FendaLor.Integrity;
using FendaLor.Manifests;
using FendaLor.State;

namespace FendaLor.Transaction;

public sealed class TransactionRunner
{
    private readonly FendaLor.State.InstallPaths _paths;
    private readonly StateStore _state;
    private Action<string>? _crashHook;

    public TransactionRunner(FendaLor.State.InstallPaths paths, StateStore state)
    {
        _paths = paths;
        _state = state;
    }

    public Action<string>? CrashHook { set => _crashHook = value; }

    private void ApplyOp(TxnOp op)
    {
        switch (op.Kind)
        {
            case TxnOpKind.Replace:
            {
                // Creating the target's folder first lets a Replace put a file into a directory
                // that does not exist yet.
                EnsureParent(op.TargetPath);
                IoAtomic.ReplaceAtomic(op.TargetPath, op.StagedPath!, op.BackupPath!);
                break;
            }
            // Every kind other than Replace is accepted and does nothing.
            default:
                break;
        }
    }

    private void CleanupTxn(string txnId)
    {
        try
        {
            var s = Path.Combine(_paths.ControlDir, "staged", txnId);
            var b = Path.Combine(_paths.ControlDir, "backup", txnId);
            // Either folder may be missing. An error is swallowed, but a failure deleting the
            // staged folder also skips removal of the backup folder.
            if (Directory.Exists(s)) Directory.Delete(s, recursive: true);
            if (Directory.Exists(b)) Directory.Delete(b, recursive: true);
        }
        catch
        {
            // best-effort
        }
    }

    private static void EnsureParent(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
    }
}
