// Stands in for MvvmCross 6 (binding helpers): enumerable helpers on non-generic IEnumerable, the numeric-text check
// of editable text bindings, weak CanExecuteChanged subscriptions, binding-name and view-type registries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using MvvmCross.Binding.Bindings.Target;

namespace MvvmCross.Binding.Extensions
{
    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable items)
        {
            if (items == null)
                return 0;
            if (items is ICollection collection)
                return collection.Count;
            var count = 0;
            foreach (var _ in items)
                count++;
            return count;
        }

        /// <summary>
        /// The item at position; throws ArgumentOutOfRangeException past the end.
        /// </summary>
        public static object ElementAt(this IEnumerable items, int position)
        {
            if (items is IList list)
                return list[position];
            var index = 0;
            foreach (var item in items)
            {
                if (index++ == position)
                    return item;
            }

            throw new ArgumentOutOfRangeException(nameof(position));
        }

        /// <summary>
        /// The position of item, or -1.
        /// </summary>
        public static int GetPosition(this IEnumerable items, object item)
        {
            if (items == null)
                return -1;
            if (items is IList list)
                return list.IndexOf(item);
            var index = 0;
            foreach (var current in items)
            {
                if (Equals(current, item))
                    return index;
                index++;
            }

            return -1;
        }
    }

    public static class MvxEditableTextViewExtensions
    {
        /// <summary>
        /// True when value is a floating-point number equal to the number the view already shows ("1.50" for 1.5), so
        /// setting it would only reformat what the user is typing.
        /// </summary>
        public static bool ShouldSkipSetValueAsHaveNearlyIdenticalNumericText(this IMvxEditableTextView textView, object target, object value)
        {
            if (target == null || value == null)
                return false;
            double number;
            switch (value)
            {
                case double d:
                    number = d;
                    break;
                case float f:
                    number = f;
                    break;
                case decimal m:
                    number = (double)m;
                    break;
                default:
                    return false;
            }

            var text = textView.CurrentText;
            return !string.IsNullOrEmpty(text)
                   && double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var shown)
                   && Math.Abs(shown - number) < 1e-9 * Math.Max(1, Math.Abs(number));
        }
    }
}

namespace MvvmCross.WeakSubscription
{
    public static class MvxWeakSubscriptionExtensions
    {
        /// <summary>
        /// Subscribes to CanExecuteChanged; the handler's owner is held weakly, disposing unsubscribes.
        /// </summary>
        public static IDisposable WeakSubscribe(this ICommand source, EventHandler<EventArgs> eventHandler) =>
            new MvxCanExecuteChangedEventSubscription(source, eventHandler);
    }

    public sealed class MvxCanExecuteChangedEventSubscription : IDisposable
    {
        private readonly ICommand _source;
        private readonly WeakReference _owner;
        private readonly MethodInfo _method;
        private readonly EventHandler _handler;

        public MvxCanExecuteChangedEventSubscription(ICommand source, EventHandler<EventArgs> eventHandler)
        {
            _source = source;
            _owner = new WeakReference(eventHandler.Target);
            _method = eventHandler.Method;
            _handler = OnCanExecuteChanged;
            _source.CanExecuteChanged += _handler;
        }

        public void Dispose() => _source.CanExecuteChanged -= _handler;

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            var owner = _owner.Target;
            if (owner == null && !_method.IsStatic)
            {
                Dispose();
                return;
            }

            _method.Invoke(owner, new[] { sender, e });
        }
    }
}

namespace MvvmCross.Binding.Binders
{
    /// <summary>
    /// The binding used when a fluent binding names no target ("Text" for a TextView ...).
    /// </summary>
    public interface IMvxBindingNameRegistry
    {
        void AddOrOverwrite(Type type, string name);

        bool TryLookup(Type type, out string name);
    }

    public class MvxBindingNameRegistry : IMvxBindingNameRegistry
    {
        private readonly Dictionary<Type, string> _names = new Dictionary<Type, string>();

        public void AddOrOverwrite(Type type, string name) => _names[type] = name;

        public bool TryLookup(Type type, out string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                if (_names.TryGetValue(t, out name))
                    return true;
            }

            name = null;
            return false;
        }
    }
}

namespace MvvmCross.IoC
{
    /// <summary>
    /// Types assignable to TType found in the added assemblies, by short and by full name.
    /// </summary>
    public interface IMvxTypeCache<TType>
    {
        Dictionary<string, Type> NormalNames { get; }

        Dictionary<string, Type> FullNames { get; }

        void AddAssembly(Assembly assembly);
    }

    public class MvxTypeCache<TType> : IMvxTypeCache<TType>
    {
        private readonly HashSet<Assembly> _assemblies = new HashSet<Assembly>();

        public Dictionary<string, Type> NormalNames { get; } = new Dictionary<string, Type>();

        public Dictionary<string, Type> FullNames { get; } = new Dictionary<string, Type>();

        public void AddAssembly(Assembly assembly)
        {
            if (!_assemblies.Add(assembly))
                return;
            foreach (var type in assembly.GetExportedTypes().Where(t => !t.IsAbstract && typeof(TType).IsAssignableFrom(t)))
            {
                FullNames[type.FullName] = type;
                NormalNames[type.Name] = type;
            }
        }
    }

    /// <summary>
    /// Kept for MvvmCross's own property injection (the app only names it so the linker keeps it).
    /// </summary>
    public class MvxPropertyInjector
    {
    }
}
