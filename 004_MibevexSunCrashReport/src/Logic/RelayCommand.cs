using System.Windows.Input;

namespace Mibevex.Sun.CrashReport.Logic;

/// <summary>
/// ICommand that wraps a delegate; it is always executable.
/// </summary>
public class RelayCommand : ICommand
{
    private readonly Action<object> execute;

    public RelayCommand(Action<object> execute)
    {
        this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
    }

    /// <summary>
    /// Handlers are routed to CommandManager.RequerySuggested, so WPF re-queries CanExecute
    /// together with all other commands.
    /// </summary>
    public event EventHandler? CanExecuteChanged
    {
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }

    public bool CanExecute(object? parameter)
    {
        return true;
    }

    public void Execute(object? parameter)
    {
        execute(parameter);
    }
}
