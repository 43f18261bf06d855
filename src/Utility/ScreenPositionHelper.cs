/*
 * Sizes and places WPF windows against a screen. ParseMvbHwnd turns a handle string into an
 * IntPtr. WrapContentWithViewbox fixes the content at design size inside a scaling Viewbox.
 * CenterWindowOnTargetScreen asks user32 for the nearest monitor's work area, converts it to WPF
 * units, and shrinks and centers the window there.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace ClassSwiftLauncher.Utility;

public static class ScreenPositionHelper
{
    /// <summary>
    /// Makes MonitorFromWindow return the nearest monitor instead of null when the window lies on
    /// none.
    /// </summary>
    private const uint MONITOR_DEFAULTTONEAREST = 2;

    [StructLayout(LayoutKind.Sequential)]
    private struct RECT
    {
        public int Left, Top, Right, Bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct MONITORINFO
    {
        public int cbSize;
        public RECT rcMonitor;
        public RECT rcWork;
        public uint dwFlags;
    }

    [DllImport("user32.dll")]
    private static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

    [DllImport("user32.dll")]
    private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

    // 主程式傳入的視窗代碼：十進位或 0x 開頭的十六進位，無法解析時為 IntPtr.Zero
    public static IntPtr ParseMvbHwnd(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return IntPtr.Zero;

        value = value.Trim();
        long handle;
        // Only the 0x prefix selects hex, so a bare "2A0F14" fails the decimal parse and yields
        // IntPtr.Zero.
        bool parsed = value.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
            ? long.TryParse(value.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out handle)
            : long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out handle);
        return parsed ? new IntPtr(handle) : IntPtr.Zero;
    }

    // 內容固定為設計尺寸並放入 Viewbox，使其隨視窗縮放
    public static void WrapContentWithViewbox(Window window, double designWidth, double designHeight)
    {
        var content = (FrameworkElement)window.Content;
        // The content is detached first because an element cannot become the Viewbox's child while
        // it is still the window's content.
        window.Content = null;
        content.Width = designWidth;
        content.Height = designHeight;
        window.Content = new Viewbox { Stretch = Stretch.Uniform, Child = content };
    }

    // 依目標視窗所在螢幕的工作區（hwnd 為零時用視窗本身的螢幕）等比縮小並置中
    public static void CenterWindowOnTargetScreen(Window window, IntPtr hwnd, double designWidth, double designHeight)
    {
        IntPtr target = hwnd != IntPtr.Zero ? hwnd : new WindowInteropHelper(window).EnsureHandle();
        // GetMonitorInfo requires cbSize to be set to the struct size before the call.
        var info = new MONITORINFO { cbSize = Marshal.SizeOf(typeof(MONITORINFO)) };
        if (!GetMonitorInfo(MonitorFromWindow(target, MONITOR_DEFAULTTONEAREST), ref info))
            throw new InvalidOperationException("GetMonitorInfo failed");

        // rcWork is in device pixels. The composition target's transform converts it to WPF units,
        // and identity is used when the window has no presentation source yet.
        Matrix fromDevice = PresentationSource.FromVisual(window)?.CompositionTarget.TransformFromDevice ?? Matrix.Identity;
        Point topLeft = fromDevice.Transform(new Point(info.rcWork.Left, info.rcWork.Top));
        Point bottomRight = fromDevice.Transform(new Point(info.rcWork.Right, info.rcWork.Bottom));
        double areaWidth = bottomRight.X - topLeft.X;
        double areaHeight = bottomRight.Y - topLeft.Y;

        // Scale is capped at 1, so the window only ever shrinks. Example: a 1000x500 design on an
        // 800x600 area gives min(0.8, 1.2) = 0.8, an 800x400 window, and a top offset of
        // (600-400)/2 = 100.
        double scale = Math.Min(1, Math.Min(areaWidth / designWidth, areaHeight / designHeight));
        window.Width = designWidth * scale;
        window.Height = designHeight * scale;
        window.Left = topLeft.X + (areaWidth - window.Width) / 2;
        window.Top = topLeft.Y + (areaHeight - window.Height) / 2;
    }
}
