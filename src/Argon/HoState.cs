/*
 * Stores two startup facts, a launch-location flag and a startup exception, through write-only
 * static properties.
 */
using Argon.Galralor;
using System;

namespace Argon
{
    public static class HoState
    {
        private static bool _isNotLaunchedFromRootFolder;
        private static Exception? _startupError;

        public static bool IsNotLaunchedFromRootFolder { set => _isNotLaunchedFromRootFolder = value; }
        public static Exception? StartupError { set => _startupError = value; }
    }
}
