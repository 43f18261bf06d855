/*
 * Builds a modal-style alert showing msg, with a view model that holds the reload callback and an
 * optional async cancel callback; the button text is the reload resource string when isReload is
 * true, otherwise the reinstall string.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace ClassSwiftLauncher
{
    /// <summary>
    /// AlertWindow.xaml 的互動邏輯
    /// </summary>
    public partial class AlertWindow : Window
    {
        private AlertWindowViewModel ViewModel {  get; set; }
        public AlertWindow(string msg, Action reloadEvent, Func<Task> cancelEvent=null,bool isReload=true )
        {
            InitializeComponent();
            ViewModel = new AlertWindowViewModel(reloadEvent, cancelEvent);
            DataContext = ViewModel;
            ViewModel.Message = msg;
            WindowResize.ResizeWindowsFromStart(this);
            ViewModel.Content = isReload?Properties.Resources.reload: Properties.Resources.reInstal;


        }
    }
}
