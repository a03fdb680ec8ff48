// Stand-in for Mono.Android (Android host): view animations. Nothing is drawn, so an animation ends as it starts.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Views.Animations
{
    public interface IInterpolator : IJavaObject
    {
        float GetInterpolation(float input);
    }

    public class AccelerateDecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => (float)(Math.Cos((input + 1) * Math.PI) / 2.0) + 0.5f;
    }

    public class BounceInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float t)
        {
            t *= 1.1226f;
            if (t < 0.3535f) return t * t * 8f;
            if (t < 0.7408f) return Bounce(t - 0.54719f) + 0.7f;
            if (t < 0.9644f) return Bounce(t - 0.8526f) + 0.9f;
            return Bounce(t - 1.0435f) + 0.95f;
        }

        private static float Bounce(float t) => t * t * 8f;
    }

    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }

        public IInterpolator Interpolator { get; set; }

        public bool FillAfter { get; set; }

        internal int ResourceId { get; set; }

        public bool HasEnded { get; private set; }

        /// <summary>
        /// Marks the animation ended at once, with no frames; on Android it ends after its
        /// duration.
        /// </summary>
        internal void RunOn(View view) => HasEnded = true;
    }

    public static class AnimationUtils
    {
        /// <summary>The animation of res/anim/&lt;name&gt;.xml (its duration read from the file).</summary>
        public static Animation LoadAnimation(Context context, int id)
        {
            var root = ResourceTable.LoadXml(id, "anim");
            var duration = (string)root.Attribute(System.Xml.Linq.XName.Get("duration", ResourceTable.AndroidNs));
            // Only android:duration is read; the anim file's elements and other attributes are
            // ignored.
            return new Animation { ResourceId = id, Duration = duration != null && long.TryParse(ResourceTable.Resolve(duration), out var d) ? d : 0 };
        }
    }
}
