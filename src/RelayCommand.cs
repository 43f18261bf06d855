/*
 * Adapts a delegate to ICommand: Execute passes the parameter straight to it, CanExecute is always
 * true, and CanExecuteChanged ignores subscribers.
 */
using System;
using System.Windows.Input;

namespace ClassSwiftLauncher;

public class RelayCommand : ICommand
{
    private readonly Action<object?> _execute;

    public RelayCommand(Action<object?> execute)
    {
        _execute = execute;
    }

    // 命令永遠可執行，不會發出變更通知
    public event EventHandler? CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object? parameter) => true;

    public void Execute(object? parameter) => _execute(parameter);
}
