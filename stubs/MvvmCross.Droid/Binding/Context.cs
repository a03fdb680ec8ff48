// Stands in for MvvmCross 6 (Android binding): the full binding (source step + converter + target binding, values
// moving source -> view and, for two-way bindings, view -> source), binding contexts that hold the bindings of a view
// tree and hand a new DataContext to all of them, and the registries the bindings look things up in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross.Base;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Combiners;
using MvvmCross.Converters;

namespace MvvmCross.Binding
{
    /// <summary>
    /// Finds converters, combiners and target factories in Mvx.IoCProvider (registered by the binding builder).
    /// </summary>
    internal static class MvxBindingRegistries
    {
        private static readonly IMvxTargetBindingFactoryRegistry DefaultTargetFactories = new MvxTargetBindingFactoryRegistry();
        private static readonly MvxValueCombinerRegistry DefaultCombiners = CreateDefaultCombiners();

        public static T Resolve<T>() where T : class
        {
            var provider = Mvx.IoCProvider;
            return provider != null && provider.TryResolve(out T resolved) ? resolved : null;
        }

        /// <summary>
        /// A name that is not found throws here, so Bind drops the whole binding with a warning.
        /// MvvmCross instead logs the missing converter and binds without it.
        /// </summary>
        public static IMvxValueConverter FindConverter(string name) =>
            name == null ? null : Resolve<IMvxValueConverterRegistry>()?.Find(name) ?? throw new InvalidOperationException("No value converter named '" + name + "'");

        public static IMvxValueCombiner FindCombiner(string name) => Resolve<IMvxValueCombinerRegistry>()?.Find(name) ?? DefaultCombiners.Find(name);

        public static IMvxTargetBindingFactoryRegistry TargetFactories => Resolve<IMvxTargetBindingFactoryRegistry>() ?? DefaultTargetFactories;

        internal static void FillDefaultCombiners(IMvxValueCombinerRegistry registry)
        {
            registry.AddOrOverwrite("Format", new MvxFormatValueCombiner());
            registry.AddOrOverwrite("CommandParameter", new MvxCommandParameterValueCombiner());
        }

        private static MvxValueCombinerRegistry CreateDefaultCombiners()
        {
            var registry = new MvxValueCombinerRegistry();
            FillDefaultCombiners(registry);
            return registry;
        }
    }
}

namespace MvvmCross.Binding.Bindings
{
    public interface IMvxUpdateableBinding : IDisposable
    {
        object DataContext { get; set; }
    }

    /// <summary>
    /// One binding between a path of the data context and a property or event of a target.
    /// </summary>
    public class MvxFullBinding : IMvxUpdateableBinding
    {
        private readonly MvxBindingDescription _description;
        private readonly IMvxSourceStep _source;
        private readonly IMvxTargetBinding _target;
        private readonly IMvxValueConverter _converter;
        private readonly MvxBindingMode _mode;
        private bool _updatingSource;
        private object _dataContext;

        public MvxFullBinding(object target, MvxBindingDescription description, object dataContext)
        {
            _description = description;
            // Throws when no target binding can be made. MvvmCross instead logs a warning and goes
            // on with a null target binding.
            if (!MvxBindingRegistries.TargetFactories.TryCreateBinding(target, description.TargetName, out _target))
                throw new InvalidOperationException("Cannot bind '" + description.TargetName + "' on " + target.GetType().Name);
            _converter = MvxBindingRegistries.FindConverter(description.Converter);
            _source = MvxSourceStep.Create(description.Source);
            _mode = description.Mode == MvxBindingMode.Default ? _target.DefaultMode : description.Mode;

            if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource)
            {
                _target.ValueChanged += OnTargetValueChanged;
                _target.SubscribeToEvents();
            }

            if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWay)
                _source.Changed += OnSourceChanged;
            DataContext = dataContext;
        }

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                _source.DataContext = value;
                if (_mode != MvxBindingMode.OneWayToSource)
                    UpdateTarget();
            }
        }

        public void Dispose()
        {
            _source.Changed -= OnSourceChanged;
            _target.ValueChanged -= OnTargetValueChanged;
            _source.Dispose();
            _target.Dispose();
        }

        private void OnSourceChanged(object sender, EventArgs e)
        {
            if (_updatingSource)
                return;
            var dispatcher = MvxBindingRegistries.Resolve<IMvxMainThreadDispatcher>();
            if (dispatcher != null && !dispatcher.IsOnMainThread)
                dispatcher.RequestMainThreadAction(UpdateTarget);
            else
                UpdateTarget();
        }

        private void UpdateTarget()
        {
            try
            {
                var value = _source.GetValue();
                // No data context yet: the source is unset, and no converter is asked.
                if (_converter != null && _dataContext != null)
                    value = _converter.Convert(value, _target.TargetType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
                if (value == null && _description.FallbackValue != null)
                    value = _description.FallbackValue;
                _target.SetValue(value);
            }
            catch (Exception e)
            {
                MvxBindingLog.Warning("Binding '{0}' failed to update the view: {1}", _description, e.Message);
            }
        }

        private void OnTargetValueChanged(object sender, MvxTargetChangedEventArgs e)
        {
            _updatingSource = true;
            try
            {
                var value = e.Value;
                if (_converter != null)
                    value = _converter.ConvertBack(value, typeof(object), _description.ConverterParameter, CultureInfo.CurrentUICulture);
                _source.SetValue(value);
            }
            catch (Exception ex)
            {
                MvxBindingLog.Warning("Binding '{0}' failed to update the source: {1}", _description, ex.Message);
            }
            finally
            {
                _updatingSource = false;
            }
        }
    }

    public static class MvxBindingLog
    {
        public static void Warning(string format, params object[] args) =>
            Android.Util.Log.Warn("MvxBind", string.Format(CultureInfo.InvariantCulture, format, args));
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }

        event EventHandler DataContextChanged;

        void RegisterBinding(object target, IMvxUpdateableBinding binding);

        void ClearBindings(object target);

        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<KeyValuePair<object, IMvxUpdateableBinding>> _bindings = new List<KeyValuePair<object, IMvxUpdateableBinding>>();
        private object _dataContext;

        public MvxBindingContext() : this(null)
        {
        }

        public MvxBindingContext(object dataContext)
        {
            _dataContext = dataContext;
        }

        public event EventHandler DataContextChanged;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                if (ReferenceEquals(_dataContext, value))
                    return;
                _dataContext = value;
                foreach (var binding in _bindings.ToList())
                    binding.Value.DataContext = value;
                DataContextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void RegisterBinding(object target, IMvxUpdateableBinding binding) => _bindings.Add(new KeyValuePair<object, IMvxUpdateableBinding>(target, binding));

        /// <summary>
        /// Parses the binding text and binds the target to the current data context.
        /// </summary>
        public void Bind(object target, string bindingText)
        {
            // A FormatException from the parser is not caught and reaches the caller, while
            // MvvmCross logs bad binding text and makes no binding.
            foreach (var description in MvxBindingParser.ParseBindings(bindingText))
                Bind(target, description);
        }

        public void Bind(object target, MvxBindingDescription description)
        {
            try
            {
                RegisterBinding(target, new MvxFullBinding(target, description, DataContext));
            }
            catch (Exception e)
            {
                MvxBindingLog.Warning("Binding '{0}' on {1} not made: {2}", description, target?.GetType().Name, e.Message);
            }
        }

        public void ClearBindings(object target)
        {
            foreach (var binding in _bindings.Where(b => ReferenceEquals(b.Key, target)).ToList())
            {
                _bindings.Remove(binding);
                binding.Value.Dispose();
            }
        }

        public virtual void ClearAllBindings()
        {
            var bindings = _bindings.ToList();
            _bindings.Clear();
            foreach (var binding in bindings)
                binding.Value.Dispose();
        }
    }

    public class MvxTaskBasedBindingContext : MvxBindingContext, IDisposable
    {
        public void Dispose() => ClearAllBindings();
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget target)
            where TTarget : class, IMvxBindingContextOwner =>
            new MvxFluentBindingDescriptionSet<TTarget, TSource>(target);
    }
}
