// Stands in for MvvmCross 6 (Android binding): value combiners ("Format(...)", "CommandParameter(...)", and any the
// app registers) and their registry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Binding.Bindings.SourceSteps;

namespace MvvmCross.Binding.Combiners
{
    public interface IMvxValueCombiner
    {
        bool TryGetValue(IEnumerable<IMvxSourceStep> steps, out object value);

        void SetValue(IEnumerable<IMvxSourceStep> steps, object value);
    }

    public abstract class MvxValueCombiner : IMvxValueCombiner
    {
        public abstract bool TryGetValue(IEnumerable<IMvxSourceStep> steps, out object value);

        /// <summary>
        /// Combined values are read-only unless a combiner says otherwise.
        /// </summary>
        public virtual void SetValue(IEnumerable<IMvxSourceStep> steps, object value)
        {
        }
    }

    public interface IMvxValueCombinerRegistry
    {
        void AddOrOverwrite(string name, IMvxValueCombiner combiner);

        IMvxValueCombiner Find(string name);
    }

    public class MvxValueCombinerRegistry : IMvxValueCombinerRegistry
    {
        private readonly Dictionary<string, IMvxValueCombiner> _combiners = new Dictionary<string, IMvxValueCombiner>();

        public void AddOrOverwrite(string name, IMvxValueCombiner combiner)
        {
            lock (_combiners)
                _combiners[name] = combiner;
        }

        public IMvxValueCombiner Find(string name)
        {
            lock (_combiners)
                return _combiners.TryGetValue(name, out var combiner) ? combiner : null;
        }
    }

    /// <summary>
    /// Format('{0} {1}', A, B): string.Format with the first value as the format and the others as arguments.
    /// </summary>
    public class MvxFormatValueCombiner : MvxValueCombiner
    {
        public override bool TryGetValue(IEnumerable<IMvxSourceStep> steps, out object value)
        {
            var values = steps.Select(s => s.GetValue()).ToList();
            if (values.Count == 0 || !(values[0] is string format))
            {
                value = null;
                return false;
            }

            value = string.Format(CultureInfo.CurrentCulture, format, values.Skip(1).ToArray());
            return true;
        }
    }

    /// <summary>
    /// CommandParameter(Command, Parameter): a command that runs Command with the current Parameter.
    /// </summary>
    public class MvxCommandParameterValueCombiner : MvxValueCombiner
    {
        public override bool TryGetValue(IEnumerable<IMvxSourceStep> steps, out object value)
        {
            var list = steps.ToList();
            value = list.Count > 0 && list[0].GetValue() is ICommand command
                ? new MvxWrappingCommand(command, list.Count > 1 ? list[1].GetValue() : null)
                : null;
            return true;
        }
    }

    public class MvxWrappingCommand : ICommand
    {
        private readonly ICommand _wrapped;
        private readonly object _parameter;

        public MvxWrappingCommand(ICommand wrapped, object parameter)
        {
            _wrapped = wrapped;
            _parameter = parameter;
        }

        public event EventHandler CanExecuteChanged
        {
            add => _wrapped.CanExecuteChanged += value;
            remove => _wrapped.CanExecuteChanged -= value;
        }

        public bool CanExecute(object parameter) => _wrapped.CanExecute(_parameter);

        public void Execute(object parameter) => _wrapped.Execute(_parameter);
    }
}
