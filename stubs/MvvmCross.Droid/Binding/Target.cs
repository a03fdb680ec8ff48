// Stands in for MvvmCross 6 (Android binding): target bindings (the view side of a binding) and the registry that
// makes them: custom factories first, then an event of that name (run a command), then a property of that name
// (two-way when the view has a "<Name>Changed" event).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.Bindings.SourceSteps;

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetType { get; }

        MvxBindingMode DefaultMode { get; }

        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        void SetValue(object value);

        void SubscribeToEvents();
    }

    public interface IMvxEditableTextView
    {
        string CurrentText { get; }
    }

    public abstract class MvxTargetBinding : IMvxTargetBinding
    {
        private readonly WeakReference _target;

        protected MvxTargetBinding(object target)
        {
            _target = new WeakReference(target);
        }

        protected object Target => _target.Target;

        public abstract Type TargetType { get; }

        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        public abstract void SetValue(object value);

        public virtual void SubscribeToEvents()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }

        protected virtual void FireValueChanged(object newValue) => ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));
    }

    /// <summary>
    /// Sets the view through SetValueImpl; changes the view reports while it is being set are not sent back.
    /// </summary>
    public abstract class MvxConvertingTargetBinding : MvxTargetBinding
    {
        private bool _isUpdatingTarget;

        protected MvxConvertingTargetBinding(object target) : base(target)
        {
        }

        public override void SetValue(object value)
        {
            var target = Target;
            if (target == null)
                return;
            if (ShouldSkipSetValueForViewSpecificReasons(target, value))
                return;
            value = MakeSafeValue(value);
            _isUpdatingTarget = true;
            try
            {
                SetValueImpl(target, value);
            }
            finally
            {
                _isUpdatingTarget = false;
            }
        }

        protected virtual object MakeSafeValue(object value) => MvxValueHelpers.MakeSafeValue(TargetType, value);

        protected virtual bool ShouldSkipSetValueForViewSpecificReasons(object target, object value) => false;

        protected abstract void SetValueImpl(object target, object value);

        protected override void FireValueChanged(object newValue)
        {
            if (!_isUpdatingTarget)
                base.FireValueChanged(newValue);
        }
    }

    /// <summary>
    /// Binds a public property of the view; two-way when the view raises "&lt;Name&gt;Changed".
    /// </summary>
    public class MvxPropertyInfoTargetBinding : MvxConvertingTargetBinding
    {
        private readonly PropertyInfo _property;
        private EventInfo _changedEvent;
        private Delegate _handler;

        public MvxPropertyInfoTargetBinding(object target, PropertyInfo property) : base(target)
        {
            _property = property;
            _changedEvent = target.GetType().GetEvent(property.Name + "Changed");
        }

        public override Type TargetType => _property.PropertyType;

        /// <summary>
        /// The property binding itself turns two-way here when a writable property has a
        /// "&lt;Name&gt;Changed" event, while MvvmCross handles that case with a separate class,
        /// MvxWithEventPropertyInfoTargetBinding.
        /// </summary>
        public override MvxBindingMode DefaultMode => _changedEvent != null && _property.CanWrite ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        public override void SubscribeToEvents()
        {
            var target = Target;
            if (_changedEvent == null || target == null || _handler != null)
                return;
            var handlerType = _changedEvent.EventHandlerType;
            var invoke = GetType().GetMethod(nameof(OnTargetChanged), BindingFlags.NonPublic | BindingFlags.Instance);
            _handler = Delegate.CreateDelegate(handlerType, this, invoke);
            _changedEvent.AddEventHandler(target, _handler);
        }

        protected override void SetValueImpl(object target, object value)
        {
            if (_property.CanWrite)
                _property.SetValue(target, value);
        }

        protected override void Dispose(bool isDisposing)
        {
            var target = Target;
            if (isDisposing && target != null)
            {
                if (_handler != null)
                    _changedEvent.RemoveEventHandler(target, _handler);
                if (_property.CanWrite && _property.GetCustomAttribute<MvxSetToNullAfterBindingAttribute>() != null)
                    _property.SetValue(target, null);
            }

            _handler = null;
            base.Dispose(isDisposing);
        }

        private void OnTargetChanged(object sender, EventArgs args)
        {
            var target = Target;
            if (target != null)
                FireValueChanged(_property.GetValue(target));
        }
    }

    /// <summary>
    /// Runs the bound command (if it can execute) whenever the view raises the event.
    /// </summary>
    public class MvxEventHandlerEventInfoTargetBinding : MvxTargetBinding
    {
        private readonly EventInfo _event;
        private readonly Delegate _handler;
        private ICommand _command;

        public MvxEventHandlerEventInfoTargetBinding(object target, EventInfo eventInfo) : base(target)
        {
            _event = eventInfo;
            var invoke = GetType().GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            _handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, invoke);
            _event.AddEventHandler(target, _handler);
        }

        public override Type TargetType => typeof(ICommand);

        public override void SetValue(object value) => _command = value as ICommand;

        protected override void Dispose(bool isDisposing)
        {
            var target = Target;
            if (isDisposing && target != null)
                _event.RemoveEventHandler(target, _handler);
            base.Dispose(isDisposing);
        }

        private void OnEvent(object sender, EventArgs args)
        {
            if (_command != null && _command.CanExecute(null))
                _command.Execute(null);
        }
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    using MvvmCross.Binding.Bindings.Target;

    public interface IMvxTargetBindingFactoryRegistry
    {
        /// <summary>
        /// Binding "customName" on a TView (or a subclass) is made by creator; the most derived TView wins.
        /// </summary>
        void RegisterCustomBindingFactory<TView>(string customName, Func<TView, IMvxTargetBinding> creator) where TView : class;

        bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding);
    }

    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly List<(Type View, string Name, Func<object, IMvxTargetBinding> Creator)> _custom =
            new List<(Type, string, Func<object, IMvxTargetBinding>)>();

        public void RegisterCustomBindingFactory<TView>(string customName, Func<TView, IMvxTargetBinding> creator) where TView : class
        {
            lock (_custom)
                _custom.Add((typeof(TView), customName, target => creator((TView)target)));
        }

        public bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding)
        {
            binding = null;
            if (target == null || string.IsNullOrEmpty(targetName))
                return false;

            (Type View, string Name, Func<object, IMvxTargetBinding> Creator) best = default;
            lock (_custom)
            {
                foreach (var entry in _custom)
                {
                    if (entry.Name == targetName && entry.View.IsInstanceOfType(target)
                        && (best.View == null || best.View.IsAssignableFrom(entry.View)))
                        best = entry;
                }
            }

            if (best.Creator != null)
            {
                binding = best.Creator(target);
                return binding != null;
            }

            var eventInfo = target.GetType().GetEvent(targetName, BindingFlags.Public | BindingFlags.Instance);
            if (eventInfo != null && typeof(EventHandler).IsAssignableFrom(eventInfo.EventHandlerType)
                || eventInfo != null && eventInfo.EventHandlerType.IsGenericType && eventInfo.EventHandlerType.GetGenericTypeDefinition() == typeof(EventHandler<>))
            {
                binding = new MvxEventHandlerEventInfoTargetBinding(target, eventInfo);
                return true;
            }

            var property = MvxValueHelpers.FindProperty(target.GetType(), targetName);
            if (property != null)
            {
                binding = new MvxPropertyInfoTargetBinding(target, property);
                return true;
            }

            return false;
        }
    }
}
