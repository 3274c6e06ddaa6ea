namespace FendaLor.Transaction;

using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

/// <summary>Kind of a staged operation.</summary>
public enum TxnOpKind
{
    /// <summary>Swap one existing file in place.</summary>
    Replace,

    /// <summary>Install a file that did not exist before.</summary>
    Add,

    /// <summary>Remove a file.</summary>
    Delete,

    /// <summary>Swap an entire directory.</summary>
    ReplaceTree
}

/// <summary>
/// Listed in lifecycle order, Prepared through Committed.
/// </summary>
public enum TxnStatus
{
    Prepared,

    /// <summary>
    /// Set while operations are being applied.
    /// </summary>
    Committing,

    Committed
}
