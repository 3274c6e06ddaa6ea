/*
 * Models a transaction as a journal of file operations plus the install state it should produce,
 * and writes that journal as indented JSON. Operations is the list RecoveryService undoes in
 * reverse order.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FendaLor.Transaction;

/// <summary>
/// For a Replace op, TransactionRunner passes TargetPath, StagedPath and BackupPath to
/// IoAtomic.ReplaceAtomic, and rollback restores from BackupPath when that file exists.
/// </summary>
public sealed class TxnOp
{
    private TxnOpKind _kind;
    private string? _targetPath;
    private string? _stagedPath;
    private string? _backupPath;
    private string? _oldHash;
    private string? _newHash;

    public TxnOpKind Kind { get => _kind; set => _kind = value; }
    public string? TargetPath { get => _targetPath; set => _targetPath = value; }
    public string? StagedPath { get => _stagedPath; set => _stagedPath = value; }
    public string? BackupPath { get => _backupPath; set => _backupPath = value; }
    /// <summary>
    /// Hashes are set by the updater and serialized into the journal with the op.
    /// </summary>
    public string? OldHash { get => _oldHash; set => _oldHash = value; }
    public string? NewHash { get => _newHash; set => _newHash = value; }
}

public sealed class TransactionJournal
{
    private string _id = "";
    private TxnStatus _status;
    private long _targetReleaseSeq;
    private string _targetReleaseId = "";
    private List<TxnOp> _operations = [];
    /// <summary>
    /// Starts as a fresh LocalInstallState, so a journal holds null state only if a setter or a
    /// JSON null puts it there.
    /// </summary>
    private FendaLor.Manifests.LocalInstallState _newState = new();

    public string Id { get => _id; set => _id = value; }
    public TxnStatus Status { get => _status; set => _status = value; }
    public long TargetReleaseSeq { get => _targetReleaseSeq; set => _targetReleaseSeq = value; }
    public string TargetReleaseId { get => _targetReleaseId; set => _targetReleaseId = value; }
    public List<TxnOp> Operations { get => _operations; set => _operations = value; }
    public FendaLor.Manifests.LocalInstallState NewState { get => _newState; set => _newState = value; }
}

public static class Journals
{
    private static readonly JsonSerializerOptions Options = new()
    {
        WriteIndented = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    public static void Write(string journalFile, TransactionJournal journal)
    {
        // Resolving to a full path first means a bare file name yields the current directory
        // instead of an empty folder name, which CreateDirectory would reject.
        var dir = Path.GetDirectoryName(Path.GetFullPath(journalFile))!;
        Directory.CreateDirectory(dir);
        File.WriteAllText(journalFile, JsonSerializer.Serialize(journal, Options));
    }
}
