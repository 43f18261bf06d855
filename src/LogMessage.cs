/*
 * Each call appends one line to a per-day file in the Log folder beside the executable, stamped to
 * the millisecond and tagged with the log type and the calling member's name.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace ClassSwiftLauncher;

public static class LogMessage
{
    private static readonly object LogLock = new object();

    // 每日一個記錄檔，位於執行檔旁的 Log 資料夾
    public static void PrintMessage(string message, LogType logType, [CallerMemberName] string callerName = "")
    {
        try
        {
            DateTime now = DateTime.Now;
            string logFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            string logFile = Path.Combine(logFolder, $"{now:yyyyMMdd}.log");
            string line = $"{now:yyyy-MM-dd HH:mm:ss.fff} [{logType}] [{callerName}] {message}{Environment.NewLine}";
            // The lock keeps callers in this process from interleaving folder creation and
            // appends. Any exception, inside or outside the lock, is swallowed.
            lock (LogLock)
            {
                Directory.CreateDirectory(logFolder);
                File.AppendAllText(logFile, line);
            }
        }
        catch
        {
            // 寫入記錄失敗時不影響呼叫端
        }
    }
}
