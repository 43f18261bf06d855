/*
 * Backs an alert window: Message and Content raise PropertyChanged on every set. Each of the two
 * commands first closes the AlertWindow whose DataContext is this instance and then runs a caller
 * callback. The action command runs the reload callback, and the cancel command awaits its
 * callback only when one was given.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ClassSwiftLauncher;

public class AlertWindowViewModel : ViewModelBase
{
    private string _Message = "";
    public string Message
    {
        get => _Message;
        set
        {
            _Message = value;
            OnPropertyChanged("Message");
        }
    }

    private string _Content = "";
    public string Content
    {
        get => _Content;
        set
        {
            _Content = value;
            OnPropertyChanged("Content");
        }
    }

    public ICommand ActionCommand { get; }
    public ICommand CancelCommand { get; }

    public AlertWindowViewModel(Action reloadEvent, Func<Task>? cancelEvent)
    {
        ActionCommand = new RelayCommand(_ =>
        {
            CloseWindow();
            reloadEvent();
        });

        // The async lambda runs as a plain Action, so Execute returns to its caller as soon as
        // cancelEvent reaches its first await.
        CancelCommand = new RelayCommand(async _ =>
        {
            CloseWindow();
            if (cancelEvent != null)
                await cancelEvent();
        });
    }

    private void CloseWindow()
    {
        Application.Current.Windows.OfType<AlertWindow>().FirstOrDefault(window => window.DataContext == this)?.Close();
    }
}
