/*
 * Lists two update results: already current or updated.
 */
namespace FendaLor.Engine;

public enum UpdateOutcome
{
    UpToDate,
    Updated
}
