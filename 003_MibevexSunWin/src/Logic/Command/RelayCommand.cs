/*
 * Adapts a delegate, plus an optional predicate, to WPF's ICommand. Without a predicate the
 * command can always execute. CanExecuteChanged is forwarded to CommandManager.RequerySuggested,
 * and InvokeCanExecuteChanged forces that re-query on the UI dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
	public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // The execute delegate is required. A null throws at construction time rather than on
            // first use.
            _execute = execute ?? throw new ArgumentNullException("execute");
            _canExecute = canExecute;
        }

		[System.Diagnostics.DebuggerStepThrough]
		public bool CanExecute(object parameters)
        {
            // A missing predicate counts as always executable.
            return _canExecute == null || _canExecute(parameters);
        }

        /// <summary>
        /// Subscribers are attached to CommandManager.RequerySuggested rather than to a field of
        /// this object, so they are re-queried whenever WPF suggests it.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Does nothing without a predicate, because CanExecute can't change then.
        /// InvalidateRequerySuggested is invoked on the dispatcher so it can be called from any
        /// thread.
        /// </summary>
        public void InvokeCanExecuteChanged()
        {
            if (_canExecute != null)
            {
                Application.Current?.Dispatcher?.Invoke(() =>
                {
                    CommandManager.InvalidateRequerySuggested();
                });
            }
        }

        public void Execute(object parameters)
        {
            _execute(parameters);
        }
    }
}
