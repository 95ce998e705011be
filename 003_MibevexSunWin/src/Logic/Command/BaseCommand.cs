/*
 * Base for the app's ICommand types: subclasses supply Execute, may override CanExecute (true by
 * default), and call InvokeCanExecuteChangedEvent when their enabling conditions change.
 */
using System.Windows;
using System.Windows.Input;

using Mibevex.Sun.Shared.Logic;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command;

public abstract class BaseCommand : BaseNotifyPropertyChanged, ICommand
{
    public event EventHandler? CanExecuteChanged;

    public abstract void Execute(object parameter);

    /// <summary>
    /// Queues the event on the WPF dispatcher, so any thread may call this. Without
    /// Application.Current nothing is raised.
    /// </summary>
    internal void InvokeCanExecuteChangedEvent()
    {
        if (Application.Current is not null)
        {
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public virtual bool CanExecute(object parameter)
    {
        return true;
    }
}
