// Stand-in for Mono.Android (Android host): property animators. Nothing is drawn, so Start() sets the animated
// properties to their end values at once.
using System.Collections.Generic;
using Android.Views.Animations;

namespace Android.Animation
{
    public class PropertyValuesHolder : Java.Lang.Object
    {
        private PropertyValuesHolder(string propertyName, float[] values)
        {
            PropertyName = propertyName;
            Values = values;
        }

        public string PropertyName { get; }

        internal float[] Values { get; }

        public static PropertyValuesHolder OfFloat(string propertyName, params float[] values) => new PropertyValuesHolder(propertyName, values);
    }

    public class ValueAnimator : Java.Lang.Object
    {
        public int RepeatCount { get; set; }

        public long Duration { get; private set; }

        public IInterpolator Interpolator { get; private set; }

        public bool IsRunning { get; protected set; }

        public virtual ValueAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        public void SetInterpolator(IInterpolator value) => Interpolator = value;

        /// <summary>
        /// An empty body: a plain ValueAnimator never runs here, whereas Android's start() begins
        /// the animation and sets IsRunning.
        /// </summary>
        public virtual void Start()
        {
        }

        public void Cancel() => IsRunning = false;
    }

    public class ObjectAnimator : ValueAnimator
    {
        private readonly List<PropertyValuesHolder> _values = new List<PropertyValuesHolder>();

        public Java.Lang.Object Target { get; private set; }

        public static ObjectAnimator OfPropertyValuesHolder(Java.Lang.Object target, params PropertyValuesHolder[] values)
        {
            var animator = new ObjectAnimator { Target = target };
            animator._values.AddRange(values);
            return animator;
        }

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) =>
            OfPropertyValuesHolder(target, PropertyValuesHolder.OfFloat(propertyName, values));

        public override ValueAnimator SetDuration(long duration) => base.SetDuration(duration);

        /// <summary>Sets each property (by name, e.g. "RotationX" or "rotationX") to its last value.</summary>
        public override void Start()
        {
            // Duration, RepeatCount and Interpolator are ignored and IsRunning stays false;
            // Android instead changes the values over the duration while running.
            foreach (var holder in _values)
            {
                if (holder.Values.Length == 0)
                    continue;
                var name = char.ToUpperInvariant(holder.PropertyName[0]) + holder.PropertyName.Substring(1);
                var property = Target?.GetType().GetProperty(name);
                if (property != null && property.CanWrite && property.PropertyType == typeof(float))
                    property.SetValue(Target, holder.Values[holder.Values.Length - 1]);
            }
        }
    }
}
