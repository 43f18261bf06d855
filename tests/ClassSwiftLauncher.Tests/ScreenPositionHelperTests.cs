/*
 * Checks ParseMvbHwnd on a decimal handle and a 0x hex handle, and checks that empty and
 * unparsable input both give IntPtr.Zero.
 */
using System;
using ClassSwiftLauncher.Utility;
using Xunit;

namespace ClassSwiftLauncher.Tests;

public class ScreenPositionHelperTests
{
    [Theory]
    [InlineData("2752276", 2752276)]
    [InlineData("0x2A0F14", 0x2A0F14)]
    [InlineData("", 0)]
    [InlineData("not-a-handle", 0)]
    public void ParseMvbHwnd_ReadsDecimalAndHex(string value, long expected)
    {
        Assert.Equal(new IntPtr(expected), ScreenPositionHelper.ParseMvbHwnd(value));
    }
}
