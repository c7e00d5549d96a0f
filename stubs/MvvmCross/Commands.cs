// Stand-in for MvvmCross (not served here): MvxCommand and MvxCommand<T>. Own code, written from the callers.
using System;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public class MvxCommand : ICommand
    {
        private readonly Action _execute;

        public MvxCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute()
        {
            _execute();
        }

        public void Execute(object parameter)
        {
            Execute();
        }
    }

    public class MvxCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public MvxCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(T parameter)
        {
            _execute(parameter);
        }

        /// <summary>The ICommand form, as bindings call it: the parameter must be a T (or null).</summary>
        public void Execute(object parameter)
        {
            Execute(parameter == null ? default(T) : (T)parameter);
        }
    }
}
