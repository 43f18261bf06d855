/*
 * Severity levels that accompany each message text sent to LogMessage.PrintMessage.
 */
namespace ClassSwiftLauncher;

public enum LogType
{
    Error,
    Warning,
    Information
}
