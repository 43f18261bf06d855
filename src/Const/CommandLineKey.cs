/*
 * Key names written as key=value pairs into the command line that starts the main application,
 * plus two update names.
 */
namespace ClassSwiftLauncher.Const;

public class CommandLineKey
{
    public const string APP_SERVICE_NAME = "AppServiceName";
    public const string PACKAGE_FAMILY_NAME = "PackageFamilyName";
    public const string MVB_MODE = "mVB-Mode";
    public const string MVB_HWND = "mvb-hwnd";

    public const string UPDATE_APP = "app";
    public const string UPDATE_LAUNCHER = "launcher";
}
