namespace Argon.Galralor.Core;

/// <summary>
/// View model registered beside the error page; the page sets its texts itself.
/// </summary>
public sealed class ErrorViewModel
{
}
