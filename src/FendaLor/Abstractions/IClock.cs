namespace FendaLor.Abstractions;

/// <summary>
///     Supplies the UTC wall clock, so that tests can use fake time.
/// </summary>
public interface IClock
{
    /// <summary>
    /// Expected to be UTC.
    /// </summary>
    DateTimeOffset  UtcNow {
        get;
    }
}
