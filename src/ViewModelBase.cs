/*
 * Lets derived view models raise PropertyChanged by name. With no subscribers, the call does
 * nothing.
 */
using System.ComponentModel;

namespace ClassSwiftLauncher;

public class ViewModelBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
