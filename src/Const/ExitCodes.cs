/*
 * Integer process exit codes set on the application before it shuts down, separating success,
 * cancellation and failure.
 */
namespace ClassSwiftLauncher.Const;

/// <summary>Process exit codes.</summary>
public static class ExitCodes
{
    public const int Success = 0;
    public const int AlreadyRunning = 1;
    public const int UpdateFailed = 2;
    public const int GeneralError = 3;
    public const int UserCancelled = 4;
}
