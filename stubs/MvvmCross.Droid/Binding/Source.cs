// Stands in for MvvmCross 6 (Android binding): source steps, which read (and for two-way bindings write) a value from
// the data context through a property path with indexers, a constant, or a value combiner over inner steps, and
// raise Changed when INotifyPropertyChanged / INotifyCollectionChanged on any object along the path reports a change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MvvmCross.Binding.Combiners;

namespace MvvmCross.Binding.Bindings.SourceSteps
{
    public interface IMvxSourceStep : IDisposable
    {
        object DataContext { get; set; }

        event EventHandler Changed;

        object GetValue();

        void SetValue(object value);
    }

    public abstract class MvxSourceStep : IMvxSourceStep
    {
        private object _dataContext;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                OnDataContextChanged();
            }
        }

        public event EventHandler Changed;

        public abstract object GetValue();

        public virtual void SetValue(object value)
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void OnDataContextChanged()
        {
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }

        protected void FireChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Creates the step for a parsed source expression.
        /// </summary>
        public static IMvxSourceStep Create(MvxSourceStepDescription description)
        {
            if (description.IsLiteral)
                return new MvxLiteralSourceStep(description.Literal);
            if (description.CombinerName != null)
            {
                var combiner = MvxBindingRegistries.FindCombiner(description.CombinerName)
                               ?? throw new InvalidOperationException("No value combiner named '" + description.CombinerName + "'");
                return new MvxCombinerSourceStep(combiner, description.InnerSteps.Select(Create).ToList());
            }

            return new MvxPathSourceStep(description.Path);
        }
    }

    public class MvxLiteralSourceStep : MvxSourceStep
    {
        private readonly object _value;

        public MvxLiteralSourceStep(object value)
        {
            _value = value;
        }

        public override object GetValue() => _value;
    }

    /// <summary>
    /// Reads "A.B[2].C" from the data context; an empty path is the data context itself.
    /// </summary>
    public class MvxPathSourceStep : MvxSourceStep
    {
        private readonly List<object> _tokens = new List<object>();
        private readonly List<Action> _unsubscribers = new List<Action>();

        public MvxPathSourceStep(string path)
        {
            Path = path ?? string.Empty;
            foreach (var segment in Path.Split('.'))
            {
                var name = segment.Trim();
                var bracket = name.IndexOf('[');
                if (bracket < 0)
                {
                    if (name.Length > 0)
                        _tokens.Add(name);
                    continue;
                }

                if (bracket > 0)
                    _tokens.Add(name.Substring(0, bracket));
                while (bracket >= 0)
                {
                    var close = name.IndexOf(']', bracket);
                    var key = name.Substring(bracket + 1, close - bracket - 1).Trim().Trim('\'', '"');
                    _tokens.Add(int.TryParse(key, NumberStyles.Integer, CultureInfo.InvariantCulture, out var index) ? new Indexer(index) : new Indexer(key));
                    bracket = name.IndexOf('[', close);
                }
            }
        }

        public string Path { get; }

        public override object GetValue()
        {
            var current = DataContext;
            foreach (var token in _tokens)
            {
                // A broken path (a null link, a missing or unreadable property, an index out of
                // range) gives null in this stub, unlike MvvmCross, which yields its unset value
                // there so that a binding's fallback value can apply.
                if (current == null)
                    return null;
                current = Read(current, token);
            }

            return current;
        }

        /// <summary>
        /// Writes the last step of the path (a property or an indexer); does nothing while the path is broken.
        /// </summary>
        public override void SetValue(object value)
        {
            if (_tokens.Count == 0)
                return;
            var owner = DataContext;
            for (var i = 0; i < _tokens.Count - 1 && owner != null; i++)
                owner = Read(owner, _tokens[i]);
            if (owner == null)
                return;

            var last = _tokens[_tokens.Count - 1];
            if (last is Indexer indexer)
            {
                if (owner is IList list && indexer.Key is int i)
                    list[i] = value;
                else if (owner is IDictionary dictionary)
                    dictionary[indexer.Key] = value;
                else
                {
                    var property = FindIndexer(owner.GetType());
                    property?.SetValue(owner, MvxValueHelpers.MakeSafeValue(property.PropertyType, value), new[] { MvxValueHelpers.MakeSafeValue(property.GetIndexParameters()[0].ParameterType, indexer.Key) });
                }

                return;
            }

            var info = MvxValueHelpers.FindProperty(owner.GetType(), (string)last);
            if (info != null && info.CanWrite)
                info.SetValue(owner, MvxValueHelpers.MakeSafeValue(info.PropertyType, value));
        }

        protected override void OnDataContextChanged() => Subscribe();

        protected override void Dispose(bool isDisposing)
        {
            Unsubscribe();
        }

        private void Subscribe()
        {
            Unsubscribe();
            var current = DataContext;
            foreach (var token in _tokens)
            {
                if (current == null)
                    break;
                if (current is INotifyPropertyChanged notifying)
                {
                    var name = token as string;
                    PropertyChangedEventHandler handler = (sender, args) =>
                    {
                        if (string.IsNullOrEmpty(args.PropertyName) || args.PropertyName == name || name == null && args.PropertyName == "Item[]")
                            OnPathChanged();
                    };
                    notifying.PropertyChanged += handler;
                    _unsubscribers.Add(() => notifying.PropertyChanged -= handler);
                }

                if (token is Indexer && current is INotifyCollectionChanged collection)
                {
                    NotifyCollectionChangedEventHandler handler = (sender, args) => OnPathChanged();
                    collection.CollectionChanged += handler;
                    _unsubscribers.Add(() => collection.CollectionChanged -= handler);
                }

                current = Read(current, token);
            }
        }

        private void Unsubscribe()
        {
            foreach (var unsubscribe in _unsubscribers)
                unsubscribe();
            _unsubscribers.Clear();
        }

        private void OnPathChanged()
        {
            Subscribe();
            FireChanged();
        }

        private static object Read(object owner, object token)
        {
            if (token is Indexer indexer)
            {
                if (owner is IList list && indexer.Key is int i)
                    return i >= 0 && i < list.Count ? list[i] : null;
                if (owner is IDictionary dictionary)
                    return dictionary.Contains(indexer.Key) ? dictionary[indexer.Key] : null;
                var property = FindIndexer(owner.GetType());
                return property?.GetValue(owner, new[] { MvxValueHelpers.MakeSafeValue(property.GetIndexParameters()[0].ParameterType, indexer.Key) });
            }

            var info = MvxValueHelpers.FindProperty(owner.GetType(), (string)token);
            return info != null && info.CanRead ? info.GetValue(owner) : null;
        }

        private static PropertyInfo FindIndexer(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.GetIndexParameters().Length == 1);

        private sealed class Indexer
        {
            public Indexer(object key)
            {
                Key = key;
            }

            public object Key { get; }
        }
    }

    /// <summary>
    /// The value of a combiner (Format, CommandParameter, ...) over the values of its inner steps.
    /// </summary>
    public class MvxCombinerSourceStep : MvxSourceStep
    {
        private readonly IMvxValueCombiner _combiner;
        private readonly IList<IMvxSourceStep> _inner;

        public MvxCombinerSourceStep(IMvxValueCombiner combiner, IList<IMvxSourceStep> inner)
        {
            _combiner = combiner;
            _inner = inner;
            foreach (var step in _inner)
                step.Changed += (sender, args) => FireChanged();
        }

        /// <summary>
        /// A combiner that reports no value gives null in this stub, unlike MvvmCross, which yields
        /// its unset value here too, so a fallback value never applies.
        /// </summary>
        public override object GetValue() => _combiner.TryGetValue(_inner, out var value) ? value : null;

        public override void SetValue(object value) => _combiner.SetValue(_inner, value);

        protected override void OnDataContextChanged()
        {
            foreach (var step in _inner)
                step.DataContext = DataContext;
        }

        protected override void Dispose(bool isDisposing)
        {
            foreach (var step in _inner)
                step.Dispose();
        }
    }

    internal static class MvxValueHelpers
    {
        /// <summary>
        /// The most derived public instance property of that name (a "new" property hides the base one).
        /// </summary>
        public static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                    return property;
            }

            return type.IsInterface
                ? type.GetInterfaces().Select(i => i.GetProperty(name)).FirstOrDefault(p => p != null)
                : null;
        }

        /// <summary>
        /// Turns value into something assignable to type: null becomes the type's default, strings are formatted,
        /// enums and numbers are converted; anything else is returned as it is.
        /// </summary>
        public static object MakeSafeValue(Type type, object value)
        {
            if (type == null || type == typeof(object))
                return value;
            if (value == null)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            var target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target.IsEnum)
                    return value is string text ? Enum.Parse(target, text, true) : Enum.ToObject(target, value);
                if (value is string s && s.Length == 0 && target.IsValueType)
                    return Nullable.GetUnderlyingType(type) != null ? null : Activator.CreateInstance(target);
                if (value is IConvertible)
                    return Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
            }

            return value;
        }
    }
}
