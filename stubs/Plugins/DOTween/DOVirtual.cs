// Stand-in for DOTween: a call made after a delay, run by the same runner as the tweens.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback)
        {
            return DOTween.Add(new DelayedCallTween(delay, callback));
        }

        private sealed class DelayedCallTween : Tween
        {
            private readonly TweenCallback callback;
            private bool called;

            internal DelayedCallTween(float delay, TweenCallback callback)
            {
                duration = delay;
                this.callback = callback;
            }

            internal override void Render(float time)
            {
                if (!called && time >= duration)
                {
                    called = true;
                    callback();
                }
            }
        }
    }
}
