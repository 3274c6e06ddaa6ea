/*
 * Runs named, endlessly repeating animations on MAUI visual elements. Each start method first
 * aborts any running animation with the same name, so calling it again replaces that loop, and
 * StopLoop stops it the same way.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Argon
{
    public static class AnimationExtensions
    {
        /// <summary>
        /// With the defaults, scale rises from 1.0 to 1.04 over the first 900 ms of an 1800 ms
        /// cycle and falls back over the second half. The equal opacity bounds keep opacity at 1.0
        /// on every frame.
        /// </summary>
        public static void StartBreathe(this VisualElement element,
            double minScale = 1.0, double maxScale = 1.04,
            double minOpacity = 1.0, double maxOpacity = 1.0,
            uint period = 1800, string name = "Breathe")
        {
            while (element.AnimationIsRunning(name)) element.AbortAnimation(name);

            var ease = Easing.SinInOut;
            var anim = new Animation();
            anim.Add(0,   0.5, new Animation(v => element.Scale = v, minScale, maxScale, ease));
            anim.Add(0.5, 1,   new Animation(v => element.Scale = v, maxScale, minScale, ease));
            anim.Add(0,   0.5, new Animation(v => element.Opacity = v, minOpacity, maxOpacity, ease));
            anim.Add(0.5, 1,   new Animation(v => element.Opacity = v, maxOpacity, minOpacity, ease));

            anim.Commit(element, name, length: period, repeat: () => true);
        }

        public static void StartSweep(this VisualElement element,
            double fromX, double toX,
            uint period = 1500, string name = "Sweep")
        {
            while (element.AnimationIsRunning(name)) element.AbortAnimation(name);

            element.TranslationX = fromX;
            // Each repeat restarts at fromX, so the motion runs one way and then jumps back to the
            // start.
            new Animation(v => element.TranslationX = v, fromX, toX, Easing.Linear)
                .Commit(element, name, length: period, repeat: () => true);
        }

        public static void StopLoop(this VisualElement element, string name)
        {
            while (element.AnimationIsRunning(name)) element.AbortAnimation(name);
        }
    }
}
