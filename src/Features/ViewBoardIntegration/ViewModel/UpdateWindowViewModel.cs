/*
 * Installs or updates the main application and then starts it. ExecuteUpdateProcess blocks reentry
 * and runs CheckVersionAndUpdate. That method compares the installed executable's file version
 * with the server's latest version, and launches directly on a match when an install_complete
 * marker exists. Otherwise it shows the owner window and calls DownloadAndInstall. That method
 * clears a sibling _temp folder, downloads and extracts the zip there, writes the marker, and
 * swaps the install folder out through an _old folder, restoring it if the swap fails. Progress,
 * status text and error visibility are bindable; Retry reruns the whole sequence and Exit shuts
 * down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using ClassSwiftLauncher;
using ClassSwiftLauncher.Const;
using ClassSwiftLauncher.Features.ViewBoardIntegration.View;

namespace ClassSwiftLauncher.Features.ViewBoardIntegration.ViewModel;

public class UpdateWindowViewModel : ViewModelBase
{
    private const string InstallCompleteFileName = "install_complete";

    private string OldPath
    {
        // Replace changes every occurrence of the folder name, not only the last segment. With
        // AppFolderName "App", C:\Tools\App gives C:\Tools\App_old, but C:\App\App gives
        // C:\App_old\App_old.
        get { return PathProvider.AppPath.Replace(PathProvider.AppFolderName, PathProvider.AppFolderName + "_old"); }
    }

    private string TempPath
    {
        get { return PathProvider.AppPath.Replace(PathProvider.AppFolderName, PathProvider.AppFolderName + "_temp"); }
    }

    private string AppServiceName { get; set; } = null!;
    private string PackageFamilyName { get; set; } = null!;
    private string MvbMode { get; set; } = null!;
    private string MvbHwnd { get; set; } = null!;

    public UpdateWindow CurrentWindow { get; set; } = null!;

    /// <summary>
    /// Formatted to one decimal place by UpdateProgressUI.
    /// </summary>
    private string _DownloadProgressText = "0.0%";
    public string DownloadProgressText
    {
        get => _DownloadProgressText;
        set
        {
            _DownloadProgressText = value;
            OnPropertyChanged("DownloadProgressText");
        }
    }

    /// <summary>
    /// Holds the same raw progress value that DownloadProgressText shows in rounded form.
    /// </summary>
    private float _ProgressValue;
    public float ProgressValue
    {
        get => _ProgressValue;
        set
        {
            _ProgressValue = value;
            OnPropertyChanged("ProgressValue");
        }
    }

    private string _UpdateProgressText = "Downloading latest version of ClassSwift";
    public string UpdateProgressText
    {
        get => _UpdateProgressText;
        set
        {
            _UpdateProgressText = value;
            OnPropertyChanged("UpdateProgressText");
        }
    }

    private bool _IsErrorVisible;
    public bool IsErrorVisible
    {
        get => _IsErrorVisible;
        set
        {
            _IsErrorVisible = value;
            // The two Visibility properties are computed from IsErrorVisible and have no setters,
            // so they are raised here or their bindings would not refresh.
            OnPropertyChanged("IsErrorVisible");
            OnPropertyChanged("ErrorVisibility");
            OnPropertyChanged("NormalVisibility");
        }
    }

    public Visibility ErrorVisibility
    {
        get { return IsErrorVisible ? Visibility.Visible : Visibility.Collapsed; }
    }

    public Visibility NormalVisibility
    {
        get { return IsErrorVisible ? Visibility.Collapsed : Visibility.Visible; }
    }

    public ICommand ExitCommand { get; set; } = null!;
    public ICommand RetryCommand { get; set; } = null!;

    /// <summary>
    /// Download and extraction both report through the same IProgress, so this holds whichever
    /// phase reported last.
    /// </summary>
    private float currentProgress;
    /// <summary>
    /// True for the whole check-and-install run, so a second ExecuteUpdateProcess call during that
    /// run is ignored.
    /// </summary>
    private bool isUpdating;
    private Window OwnerWindow;

    public UpdateWindowViewModel(Window owner, string appServiceName, string packageFamilyName, string mvbMode, string mvbHwnd)
    {
        OwnerWindow = owner;
        AppServiceName = appServiceName;
        PackageFamilyName = packageFamilyName;
        MvbMode = mvbMode;
        MvbHwnd = mvbHwnd;

        // Found among the application's open windows rather than taken from owner; FirstOrDefault
        // yields null when none is listed.
        CurrentWindow = Application.Current.Windows.OfType<UpdateWindow>().FirstOrDefault()!;

        InitializeCommands();
    }

    private void InitializeCommands()
    {
        ExitCommand = new RelayCommand(_ =>
        {
            ((App)Application.Current).SetExitCode(ExitCodes.UserCancelled);
            Application.Current.Shutdown();
        });

        RetryCommand = new RelayCommand(_ =>
        {
            IsErrorVisible = false;
            ExecuteUpdateProcess();
        });
    }

    public void ExecuteUpdateProcess()
    {
        if (isUpdating) return;
        CheckVersionAndUpdate();
    }

    /// <summary>
    /// Started without being awaited, so the caller returns before the version request completes. A
    /// failure anywhere in the check, including the server request, falls through to a full
    /// download in the catch block.
    /// </summary>
    private async void CheckVersionAndUpdate()
    {
        try
        {
            isUpdating = true;
            UpdateProgressText = "Checking for updates...";

            string exePath = Path.Combine(PathProvider.AppPath, PathProvider.ExeFileName);

            if (File.Exists(exePath))
            {
                string latestVersion = await HttpClientManager.GetClassSwiftVersion();
                string localVersion = GetFileVersion(exePath);

                LogMessage.PrintMessage($"[ViewBoardIntegration] 最新版本: {latestVersion}", LogType.Information);
                LogMessage.PrintMessage($"[ViewBoardIntegration] 本地版本: {localVersion}", LogType.Information);
                LogMessage.PrintMessage($"[ViewBoardIntegration] 本地程式路徑: {exePath}", LogType.Information);

                if (!string.IsNullOrEmpty(localVersion) && localVersion.StartsWith(latestVersion))
                {
                    // The marker is written only after a full extraction. A matching version
                    // without it therefore reruns the complete install.
                    if (File.Exists(Path.Combine(PathProvider.AppPath, InstallCompleteFileName)))
                    {
                        LogMessage.PrintMessage("[ViewBoardIntegration] 版本一致，直接啟動 ClassSwift", LogType.Information);
                        StartMainAPP();
                        return;
                    }

                    LogMessage.PrintMessage("[ViewBoardIntegration] 版本一致但缺少 install_complete，執行完整安裝", LogType.Information);
                }
                else
                {
                    LogMessage.PrintMessage("[ViewBoardIntegration] 版本不一致，開始更新 ClassSwift", LogType.Information);
                }
            }
            else
            {
                LogMessage.PrintMessage("[ViewBoardIntegration] 本地程式不存在，開始下載 ClassSwift", LogType.Information);
            }

            // The window is shown only on this download path.
            OwnerWindow.Show();
            await DownloadAndInstall();
        }
        catch (Exception ex)
        {
            LogMessage.PrintMessage(
                $"[ViewBoardIntegration] 檢查版本時發生例外: {ex.Message}\r\n{ex.StackTrace}",
                LogType.Error);
            OwnerWindow.Show();
            await DownloadAndInstall();
        }
        finally
        {
            // Reset here only after the awaited install has finished, so Retry becomes effective
            // again only once the run is over.
            isUpdating = false;
        }
    }

    /// <summary>
    /// Tries up to five deletions, waiting 400, 800, 1200, 1600 and 2000 ms after each failed one
    /// (6 s in all), then throws. DownloadAndInstall turns that exception into the error view.
    /// </summary>
    private async Task EnsureBinTempClearedAsync()
    {
        if (!Directory.Exists(TempPath))
            return;

        const int maxAttempts = 5;
        for (int attempt = 1; attempt <= maxAttempts; attempt++)
        {
            if (FileManager.TryDeleteDirectoryRecursive(TempPath))
                return;
            // A failed delete may still have removed the folder, so its existence is checked again
            // before waiting.
            if (!Directory.Exists(TempPath))
                return;
            LogMessage.PrintMessage(
                $"[ViewBoardIntegration] 暫存目錄無法刪除，{attempt}/{maxAttempts} 次重試前等待…",
                LogType.Warning);
            await Task.Delay(400 * attempt);
        }

        if (Directory.Exists(TempPath))
            throw new IOException("無法清除暫存目錄，請關閉可能使用該目錄的程式後重試：" + TempPath);
    }

    private async Task DownloadAndInstall()
    {
        // Records whether the installed folder was renamed to _old, so that the catch block
        // restores it only in that case.
        bool oldFolderMoved = false;
        try
        {
            await EnsureBinTempClearedAsync();

            // A leftover _old with no install folder beside it is discarded before installing
            // fresh.
            if (!Directory.Exists(PathProvider.AppPath) && Directory.Exists(OldPath))
            {
                FileManager.TryDeleteDirectoryRecursive(OldPath);
            }

            Directory.CreateDirectory(TempPath);

            // Progress<T> posts each report to the context it was created on, so updates from the
            // extraction running in Task.Run reach the bound properties on the UI thread.
            IProgress<float> progress = new Progress<float>(value =>
            {
                currentProgress = value;
                UpdateProgressUI();
            });

            UpdateProgressText = "Downloading latest version of ClassSwift...";
            bool downloaded = await DownloadZip(
                PathProvider.S3FilePath,
                TempPath,
                PathProvider.ZipFileName,
                progress);

            if (!downloaded)
                throw new Exception("下載 ZIP 未成功完成");

            UpdateProgressText = "Unzipping file...";
            string zipFilePath = Path.Combine(TempPath, PathProvider.ZipFileName);
            // Extraction runs on the thread pool so the window stays responsive; the zip is kept
            // inside _temp and moves along with it.
            bool extractSuccess = await Task.Run(() =>
                FileManager.ExtractZIPWithProgress(zipFilePath, TempPath, progress, deleteZipFileAfterExtraction: false));
            if (!extractSuccess)
                throw new Exception("解壓縮未成功完成");

            // The executable is searched for in the extracted tree, and its file version becomes
            // the marker's content; the check path only tests whether the marker exists.
            string mainExePath = FileManager.FindClassSwiftLastestExe(TempPath, PathProvider.ExeFileName);
            if (string.IsNullOrEmpty(mainExePath))
                throw new Exception("解壓後找不到 ClassSwift.exe");

            string downloadedVersion = GetFileVersion(mainExePath);
            File.WriteAllText(
                Path.Combine(TempPath, InstallCompleteFileName),
                (downloadedVersion ?? string.Empty).Trim() + Environment.NewLine);

            // The order matters: the install folder must be vacated before _temp can be moved into
            // its place.
            if (Directory.Exists(PathProvider.AppPath)) // 有舊目錄先搬走，再搬新版
            {
                await FileManager.RenameFolderAsync(PathProvider.AppPath, OldPath);
                oldFolderMoved = true;
            }

            // Directory.Move fails when the destination exists, so a rename that left the folder
            // in place is reported with a clear error instead.
            if (Directory.Exists(PathProvider.AppPath))
                throw new Exception("無法替換安裝目錄，請稍後重試");

            Directory.Move(TempPath, PathProvider.AppPath);

            // The old folder is kept, and only TryClearErrorFile is applied to it.
            if (Directory.Exists(OldPath))
            {
                FileManager.TryClearErrorFile(OldPath);
            }

            UpdateProgressText = "Starting ClassSwift...";
            StartMainAPP();
        }
        catch (Exception ex)
        {
            // _temp is always discarded. The old folder is renamed back only if this run moved it
            // and nothing now occupies the install path.
            FileManager.TryDeleteDirectoryRecursive(TempPath);
            if (oldFolderMoved && !Directory.Exists(PathProvider.AppPath)) // 新版搬入失敗時還原舊目錄
                await FileManager.RenameFolderAsync(OldPath, PathProvider.AppPath);

            LogMessage.PrintMessage(
                $"[ViewBoardIntegration] 下載更新時發生例外: {ex.Message}\r\n{ex.StackTrace}",
                LogType.Error);
            ((App)Application.Current).SetExitCode(ExitCodes.UpdateFailed);
            // The exit code stays UpdateFailed unless a later Retry succeeds and StartMainAPP sets
            // Success.
            ShowError();
        }
    }

    private void UpdateProgressUI()
    {
        // Rounds to one decimal and then formats with the 0.0 pattern: 42.37 shows as 42.4%, and 5
        // shows as 5.0%.
        DownloadProgressText = $"{Math.Round(currentProgress, 1):0.0}%";
        ProgressValue = currentProgress;
    }

    private async Task<bool> DownloadZip(
        string sourceUrl,
        string savePath,
        string fileName,
        IProgress<float> progress)
    {
        UpdateProgressText = "Downloading latest version of ClassSwift...";
        return await HttpClientManager.DownloadZip(sourceUrl, savePath, fileName, progress);
    }

    private void StartMainAPP()
    {
        UpdateProgressText = "Start";

        // resolvedMain only decides whether an executable can be found; the process started is the
        // fixed path of ExeFileName under AppPath.
        string resolvedMain = FileManager.FindClassSwiftLastestExe(PathProvider.AppPath, PathProvider.ExeFileName);
        string launchExe = Path.Combine(PathProvider.AppPath, PathProvider.ExeFileName);

        if (string.IsNullOrEmpty(resolvedMain))
        {
            ((App)Application.Current).SetExitCode(ExitCodes.UpdateFailed);
            ShowError();
            return;
        }

        ((App)Application.Current).SetExitCode(ExitCodes.Success);

        string launchArgs = BuildLaunchArgumentsString();
        FileManager.StartProcess(launchExe, false, true, launchArgs);
    }

    /// <summary>
    /// Joins non-empty values as space-separated key=value pairs. For example, mode "1" and handle
    /// "123" alone give mVB-Mode=1 mvb-hwnd=123.
    /// </summary>
    private string BuildLaunchArgumentsString()
    {
        List<string> args = new List<string>();

        if (!string.IsNullOrEmpty(AppServiceName))
            args.Add($"{CommandLineKey.APP_SERVICE_NAME}={AppServiceName}");

        if (!string.IsNullOrEmpty(PackageFamilyName))
            args.Add($"{CommandLineKey.PACKAGE_FAMILY_NAME}={PackageFamilyName}");

        if (!string.IsNullOrEmpty(MvbMode))
            args.Add($"{CommandLineKey.MVB_MODE}={MvbMode}");

        if (!string.IsNullOrEmpty(MvbHwnd))
            args.Add($"{CommandLineKey.MVB_HWND}={MvbHwnd}");

        string cmdString = string.Join(" ", args);
        LogMessage.PrintMessage($"[ViewBoardIntegration] 啟動 ClassSwift 參數: {cmdString}", LogType.Information);

        return cmdString;
    }

    private void ShowError()
    {
        IsErrorVisible = true;
    }

    /// <summary>
    /// Returns the file's FileVersion string. The result is empty when the file is missing, has no
    /// version or cannot be read, and an empty local version never counts as matching.
    /// </summary>
    private string GetFileVersion(string filePath)
    {
        try
        {
            if (File.Exists(filePath))
            {
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(filePath);
                return versionInfo.FileVersion ?? "";
            }
        }
        catch (Exception ex)
        {
            LogMessage.PrintMessage(
                $"[ViewBoardIntegration] 取得檔案版本時發生例外: {ex.Message}",
                LogType.Warning);
        }

        return "";
    }
}
