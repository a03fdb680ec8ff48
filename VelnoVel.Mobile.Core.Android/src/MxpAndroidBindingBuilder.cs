/*
 * Extends MvvmCross's Android binding setup, after the base registrations, with two additions. The
 * first is a "Touch" target binding for any View. The second is a "ResourceLookup" value combiner
 * that turns a string key into the string the platform resource loader returns for it.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Combiners;
using MvvmCross.Platforms.Android.Binding;
using VelnoVel.Mobile.Core.Controls.Bindings;

namespace VelnoVel.Mobile.Core
{
    /// <summary>
    /// The app's binding setup: MvvmCross's Android bindings plus the Touch binding and the ResourceLookup('Key')
    /// combiner, which gives the text the app's resources hold for the key.
    /// </summary>
    public class MxpAndroidBindingBuilder : MvxAndroidBindingBuilder
    {
        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);
            registry.RegisterCustomBindingFactory<View>("Touch", view => new MxpViewTouchBinding(view));
        }

        protected override void FillValueCombiners(IMvxValueCombinerRegistry registry)
        {
            base.FillValueCombiners(registry);
            // AddOrOverwrite replaces any combiner already registered under this name, including
            // one added by the base call.
            registry.AddOrOverwrite("ResourceLookup", new ResourceLookupValueCombiner());
        }

        private sealed class ResourceLookupValueCombiner : MvxValueCombiner
        {
            public override bool TryGetValue(IEnumerable<IMvxSourceStep> steps, out object value)
            {
                // Only the first source step is read, and a value that is not a string yields no
                // key.
                var key = steps.FirstOrDefault()?.GetValue() as string;
                var resourceLoader = Mxp.Platform?.ResourceLoader;
                value = key == null || resourceLoader == null ? null : resourceLoader.GetString(key);
                // Returning false when the key, the loader or the resource is missing tells the
                // binding that no value was found, rather than handing it a null.
                return value != null;
            }
        }
    }
}
