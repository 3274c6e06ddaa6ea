/*
 * Lists three bootstrap results: self-update relaunch, updated, or already current.
 */
namespace FendaLor.Engine;

public enum BootstrapOutcome
{
    SelfUpdateRelaunching,
    Updated,
    UpToDate
}
