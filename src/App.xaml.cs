/*
 * Starts the launcher by reading Key=Value command-line arguments, where a missing key yields an
 * empty string, and passing four of them to a new UpdateWindow. On exit it reports the code last
 * given to SetExitCode, which defaults to Success.
 */
using System.Linq;
using System.Windows;
using ClassSwiftLauncher.Const;
using ClassSwiftLauncher.Features.ViewBoardIntegration.View;

namespace ClassSwiftLauncher;

public partial class App : Application
{
    private int _exitCode = ExitCodes.Success;

    public void SetExitCode(int exitCode)
    {
        _exitCode = exitCode;
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        // 參數格式與轉交給 ClassSwift 的相同：Key=Value
        string GetArgument(string key) =>
            e.Args.Where(arg => arg.StartsWith(key + "=")).Select(arg => arg.Substring(key.Length + 1)).FirstOrDefault() ?? "";

        // 視窗只在需要更新時由 ViewModel 顯示
        new UpdateWindow(
            GetArgument(CommandLineKey.APP_SERVICE_NAME),
            GetArgument(CommandLineKey.PACKAGE_FAMILY_NAME),
            GetArgument(CommandLineKey.MVB_MODE),
            GetArgument(CommandLineKey.MVB_HWND));
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // Replacing the code in the event args makes the value from SetExitCode the process exit
        // code.
        e.ApplicationExitCode = _exitCode;
        base.OnExit(e);
    }
}
