/*
 * Holds a delay in milliseconds, which is set once through the constructor.
 */
using System;

namespace Argon
{
    public class DebounceFn
    {
        private int _delayMs;
        public DebounceFn(int delayMs)
        {
            _delayMs = delayMs;
        }

        private void Debounce(Action action)
        {

        }
    }
}
