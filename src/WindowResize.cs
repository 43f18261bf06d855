/*
 * Takes the window's current Width and Height as its design size and wraps its content in a
 * scaling Viewbox. Once the window has loaded, it is centered on its own monitor at that size or
 * smaller.
 */
using System;
using System.Windows;
using ClassSwiftLauncher.Utility;

namespace ClassSwiftLauncher;

public static class WindowResize
{
    // 啟動時依視窗的設計尺寸縮放內容，載入後置中於所在螢幕
    public static void ResizeWindowsFromStart(Window window)
    {
        double designWidth = window.Width;
        double designHeight = window.Height;
        ScreenPositionHelper.WrapContentWithViewbox(window, designWidth, designHeight);
        window.Loaded += (_, _) => ScreenPositionHelper.CenterWindowOnTargetScreen(window, IntPtr.Zero, designWidth, designHeight);
    }
}
