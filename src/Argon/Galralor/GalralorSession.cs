using System.Runtime.CompilerServices;

namespace Argon.Galralor;

public static class GalralorSession
{
    /// <summary>
    /// Backing field for the session; null until a bootstrapper is assigned.
    /// </summary>
    private static GalralorBootstrapper? _current;

    /// <summary>
    /// The running install session; GalralorSettings reads the session paths through this property.
    /// </summary>
    public static GalralorBootstrapper? Current {
        get => _current;
        [MethodImpl(MethodImplOptions.NoInlining)]
        set => _current = value;
    }
}
