using System.Windows.Input;

namespace ObreRel.Code.BaseClasses;

/// <summary>
/// A command that runs the given delegates. CanExecuteChanged follows
/// CommandManager.RequerySuggested, so buttons are re-enabled after user input or after
/// CommandManager.InvalidateRequerySuggested.
/// </summary>
public class RelayCommand : ICommand
{
    private readonly Action<object?> _execute;
    private readonly Predicate<object?>? _canExecute;

    /// <summary>
    /// Without a canExecute the command can always execute.
    /// </summary>
    public RelayCommand(Action<object?> execute, Predicate<object?>? canExecute = null)
    {
        _execute = execute;
        _canExecute = canExecute;
    }

    public event EventHandler? CanExecuteChanged
    {
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }

    public bool CanExecute(object? parameter) => _canExecute == null || _canExecute(parameter);

    public void Execute(object? parameter) => _execute(parameter);
}
