namespace FendaLor.State;

/// <summary>
/// Where a program keeps its state on this machine.
/// </summary>
public interface ISystemPaths
{
    string State { get; }
}

/// <summary>
/// State paths that no install has chosen yet: the user's local application data.
/// </summary>
public sealed record StatePaths(string State) : ISystemPaths
{
    public static ISystemPaths Default =>
        new StatePaths(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
            Environment.SpecialFolderOption.Create), "Galralor"));
}
