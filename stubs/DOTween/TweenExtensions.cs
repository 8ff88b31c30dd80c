// Stand-in for DOTween's TweenExtensions and TweenSettingsExtensions (DG.Tweening): controlling a
// tween (Kill, Pause, Play, Restart) and setting it up (ease, loops, auto-kill, callbacks, Append).
// Like DOTween's, they are extension methods, so calling them on a null tween is harmless.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static void Kill(this Tween t)
        {
            t?.DoKill();
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active)
            {
                t.playing = false;
            }
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.complete)
            {
                t.playing = true;
            }
            return t;
        }

        public static void Restart(this Tween t)
        {
            if (t != null && t.active)
            {
                t.DoRestart();
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>Plays the tween `loops` times over; -1 loops for ever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.AddLast(t);
            return s;
        }
    }
}
