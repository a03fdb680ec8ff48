// Stands in for MvvmCross 6: MvvmCross.Commands (synchronous and asynchronous commands, plain and typed).
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
        bool CanExecute();
    }

    public interface IMvxCommand<T> : IMvxCommand
    {
        void Execute(T parameter);
        bool CanExecute(T parameter);
    }

    /// <summary>
    /// In MvvmCross this interface also declares Cancel, and its async commands can take a
    /// CancellationToken. This stub offers neither.
    /// </summary>
    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public interface IMvxAsyncCommand<T> : IMvxCommand<T>
    {
        Task ExecuteAsync(T parameter);
    }

    public abstract class MvxCommandBase
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            // Handlers run at once on the calling thread and are held strongly. MvvmCross commands
            // can raise this event on the UI thread and keep their subscribers through weak
            // references.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A null parameter becomes default(T); any other value must be a T.
        /// </summary>
        protected static T Cast<T>(object parameter)
        {
            return parameter == null ? default(T) : (T)parameter;
        }
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute() => _canExecute == null || _canExecute();

        public bool CanExecute(object parameter) => CanExecute();

        /// <summary>
        /// Does nothing when CanExecute is false.
        /// </summary>
        public void Execute()
        {
            if (CanExecute())
                _execute();
        }

        public void Execute(object parameter) => Execute();
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand<T>
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);

        public bool CanExecute() => CanExecute(default(T));

        public bool CanExecute(object parameter) => CanExecute(Cast<T>(parameter));

        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
                _execute(parameter);
        }

        public void Execute() => Execute(default(T));

        public void Execute(object parameter) => Execute(Cast<T>(parameter));
    }

    /// <summary>
    /// Unless concurrent executions are allowed, CanExecute is false while a run is in progress and a second run is skipped.
    /// </summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private readonly bool _allowConcurrentExecutions;
        private int _running;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions)
        {
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public bool IsRunning => Volatile.Read(ref _running) > 0;

        protected bool CanRun(Func<bool> canExecute) => (_allowConcurrentExecutions || !IsRunning) && canExecute();

        protected async Task RunAsync(Func<bool> canExecute, Func<Task> execute)
        {
            if (!canExecute())
                return;
            if (_allowConcurrentExecutions)
                Interlocked.Increment(ref _running);
            else if (Interlocked.CompareExchange(ref _running, 1, 0) != 0)
                return;
            RaiseCanExecuteChanged();
            try
            {
                await execute();
            }
            finally
            {
                Interlocked.Decrement(ref _running);
                RaiseCanExecuteChanged();
            }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute ?? (() => true);
        }

        public bool CanExecute() => CanRun(_canExecute);

        public bool CanExecute(object parameter) => CanExecute();

        public Task ExecuteAsync(object parameter = null) => RunAsync(_canExecute, _execute);

        /// <summary>
        /// Starts the run and returns at once (ICommand is synchronous).
        /// </summary>
        public void Execute() => _ = ExecuteAsync();

        public void Execute(object parameter) => Execute();
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute ?? (_ => true);
        }

        public bool CanExecute(T parameter) => CanRun(() => _canExecute(parameter));

        public bool CanExecute() => CanExecute(default(T));

        public bool CanExecute(object parameter) => CanExecute(Cast<T>(parameter));

        public Task ExecuteAsync(T parameter) => RunAsync(() => _canExecute(parameter), () => _execute(parameter));

        public void Execute(T parameter) => _ = ExecuteAsync(parameter);

        public void Execute() => Execute(default(T));

        public void Execute(object parameter) => Execute(Cast<T>(parameter));
    }
}
