// Stand-in for the Prism.Forms package: DelegateCommand and DelegateCommand<T>, ICommands over delegates.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter) => CanExecuteWith(parameter);

        void ICommand.Execute(object parameter) => ExecuteWith(parameter);

        protected abstract bool CanExecuteWith(object parameter);

        protected abstract void ExecuteWith(object parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        readonly Action _execute;
        readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public void Execute() => _execute();

        public bool CanExecute() => _canExecute?.Invoke() ?? true;

        protected override bool CanExecuteWith(object parameter) => CanExecute();

        protected override void ExecuteWith(object parameter) => Execute();
    }

    // The ICommand parameter is cast to T; null gives default(T).
    public class DelegateCommand<T> : DelegateCommandBase
    {
        readonly Action<T> _execute;
        readonly Func<T, bool> _canExecute;

        /// <summary>
        /// This stub accepts any T and a null canExecute; Prism throws InvalidCastException when T
        /// is a non-nullable value type, and ArgumentNullException when canExecute is null.
        /// </summary>
        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public void Execute(T parameter) => _execute(parameter);

        public bool CanExecute(T parameter) => _canExecute?.Invoke(parameter) ?? true;

        protected override bool CanExecuteWith(object parameter) => CanExecute(parameter == null ? default : (T)parameter);

        protected override void ExecuteWith(object parameter) => Execute(parameter == null ? default : (T)parameter);
    }
}
