/*
 * Hosts the update progress window. It scales its designed layout inside a viewbox and stays
 * invisible until it has been centered on the screen tied to the parsed window handle. After that
 * it re-centers whenever display settings change. The constructor builds the view model, binds it
 * as the data context and starts the update process at once, before the window is loaded or shown.
 * The display-change subscription is made on load and removed on close, and each repositioning is
 * queued through the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Win32;
using ClassSwiftLauncher.Features.ViewBoardIntegration.ViewModel;
using ClassSwiftLauncher.Utility;

namespace ClassSwiftLauncher.Features.ViewBoardIntegration.View;

public partial class UpdateWindow : Window
{
    public UpdateWindowViewModel? ViewModel { get; private set; }

    private readonly IntPtr _mvbHwnd;
    private readonly double _designWidth;
    private readonly double _designHeight;

    public UpdateWindow(string appServiceName, string packageFamilyName, string mvbMode, string mvbHwndValue)
    {
        InitializeComponent();

        _mvbHwnd = ScreenPositionHelper.ParseMvbHwnd(mvbHwndValue);
        // The design size is captured right after InitializeComponent and before the viewbox
        // wrapping, so later centering works from the XAML's own dimensions.
        _designWidth = Width;
        _designHeight = Height;
        ScreenPositionHelper.WrapContentWithViewbox(this, _designWidth, _designHeight);

        // Kept transparent until Loaded has positioned it, so the window does not appear first at
        // its default location.
        Opacity = 0;
        Loaded += UpdateWindow_Loaded;
        Closed += UpdateWindow_Closed;

        ViewModel = new UpdateWindowViewModel(this, appServiceName, packageFamilyName, mvbMode, mvbHwndValue);
        this.DataContext = ViewModel;

        // This runs before Loaded. The view model calls Show only when a download is needed, so an
        // up-to-date install never makes this window visible.
        ViewModel.ExecuteUpdateProcess();
    }

    private void UpdateWindow_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
            ScreenPositionHelper.CenterWindowOnTargetScreen(this, _mvbHwnd, _designWidth, _designHeight);
        }
        catch (Exception ex)
        {
            LogMessage.PrintMessage(
                $"[UpdateWindow] CenterWindowOnTargetScreen failed: {ex.Message}\r\n{ex.StackTrace}",
                LogType.Error);
        }
        finally
        {
            // Done in finally, so a failed centering still leaves the window visible and following
            // display changes.
            Opacity = 1;
            SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
        }
    }

    private void UpdateWindow_Closed(object? sender, EventArgs e)
    {
        SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
        Loaded -= UpdateWindow_Loaded;
        Closed -= UpdateWindow_Closed;
    }

    private void OnDisplaySettingsChanged(object? sender, EventArgs e)
    {
        if (Dispatcher.HasShutdownStarted)
            return;

        Dispatcher.BeginInvoke(new Action(() =>
        {
            // Checked again inside the queued work, because the window may have closed or shutdown
            // may have begun between queueing and running.
            if (Dispatcher.HasShutdownStarted || !IsLoaded)
                return;

            try
            {
                ScreenPositionHelper.CenterWindowOnTargetScreen(this, _mvbHwnd, _designWidth, _designHeight);
            }
            catch (Exception ex)
            {
                LogMessage.PrintMessage(
                    $"[UpdateWindow] DisplaySettingsChanged reposition failed: {ex.Message}",
                    LogType.Warning);
            }
        }), DispatcherPriority.Normal);
    }
}
