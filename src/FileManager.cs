/*
 * Static file helpers for the launcher: extracting a downloaded ZIP with progress, renaming files
 * and folders, starting executables, finding the newest copy of an executable and reading a file
 * version. Extraction includes a guard that keeps every entry inside the target folder.
 * ExtractZIPWithProgress calls ExtractEntry once per entry and deletes the archive only when every
 * entry succeeded. RenameFolderAsync relies on TryClearErrorFile to remove an existing target
 * before moving. Most methods log failures through LogMessage and return a flag or nothing rather
 * than throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ClassSwiftLauncher
{
    internal class FileManager
    {
        /// <summary>
        /// Returns false instead of throwing on any failure, after logging the caught exception.
        /// progress receives a 0 to 100 percentage after each entry; for example, with 4 entries
        /// the third reports 75.
        /// </summary>
        public static bool ExtractZIPWithProgress(string zipFilePath, string destinationDirectory, IProgress<float> progress = null, bool includeBaseDirectory = true, bool deleteZipFileAfterExtraction = true)
        {
            bool isSuccess = true;
            try
            {
                LogMessage.PrintMessage($"壓縮檔案位置：{zipFilePath}", LogType.Information, nameof(ExtractZIPWithProgress));
                if (!File.Exists(zipFilePath))
                {
                    throw new FileNotFoundException("找不到 ZIP 檔案", zipFilePath);
                }
                LogMessage.PrintMessage($"確保目標資料夾存在：{destinationDirectory}", LogType.Information, nameof(ExtractZIPWithProgress));
                Directory.CreateDirectory(destinationDirectory);

                using (var archive = ZipFile.OpenRead(zipFilePath))
                {
                    int totalEntries = archive.Entries.Count;
                    int extractedEntries = 0;
                    foreach (var entry in archive.Entries)
                    {
                        // With includeBaseDirectory false, everything up to and including the
                        // first slash or backslash is dropped: "root/sub/a.txt" becomes
                        // "sub/a.txt". A name with no separator gives IndexOfAny -1, so
                        // Substring(0) keeps it whole.
                        string entryPathRaw = includeBaseDirectory
                            ? entry.FullName
                            : entry.FullName.Substring(entry.FullName.IndexOfAny(new char[] { '/', '\\' }) + 1);

                        // The top folder entry itself, such as "root/", becomes empty after
                        // stripping. It is skipped but still counted, so progress still reaches
                        // 100.
                        if (string.IsNullOrWhiteSpace(entryPathRaw))
                        {
                            extractedEntries++;
                            progress?.Report((float)extractedEntries / totalEntries * 100);
                            continue;
                        }
                        // The &= keeps extracting the remaining entries after a failure, but a
                        // single false is enough to stop the archive from being deleted below.
                        isSuccess &= ExtractEntry(destinationDirectory, entry, entryPathRaw);
                        extractedEntries++;
                        progress?.Report((float)extractedEntries / totalEntries * 100);
                    }
                }

                if (deleteZipFileAfterExtraction && isSuccess)
                {
                    File.Delete(zipFilePath);
                }
            }
            catch (Exception ex)
            {
                LogMessage.PrintMessage($"解壓縮檔案時發生錯誤：{ex.Message}" + "\r\n" + ex.StackTrace, LogType.Error, nameof(ExtractZIPWithProgress));
                Console.WriteLine($"解壓縮檔案時發生錯誤：{ex.Message}");
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Resolves the entry under savePath and refuses it when the result leaves that folder.
        /// Splitting on both separator kinds and dropping empty parts turns "a//b\c" into a\b\c. A
        /// name like "a/../../x" under C:\out resolves through GetFullPath to C:\x. That path
        /// neither equals C:\out nor starts with C:\out\, so false is returned and nothing is
        /// written.
        /// </summary>
        private static bool ExtractEntry(string savePath, ZipArchiveEntry entry, string entryPathRaw)
        {
            string entryPathNormalized = Path.Combine(entryPathRaw.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries));
            string fullEntryPath = Path.GetFullPath(Path.Combine(savePath, entryPathNormalized));

            string baseFullPath = Path.GetFullPath(savePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // The separator is appended before StartsWith so that a sibling such as C:\output does
            // not pass as inside C:\out. The comparison ignores case, as Windows paths do.
            if (!string.Equals(fullEntryPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), baseFullPath, StringComparison.OrdinalIgnoreCase)
                && !fullEntryPath.StartsWith(baseFullPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                LogMessage.PrintMessage(
                    "解壓縮檔案時發生錯誤EntryFullName： " + entry.FullName +
                    ", 路徑超出目標資料夾：" + savePath,
                    LogType.Error, nameof(ExtractEntry));
                return false;
            }

            // A ZipArchiveEntry with an empty Name is a folder entry, whose full name ends in a
            // separator, so only the directory is created.
            if (entry.Name == "")
            {
                Directory.CreateDirectory(fullEntryPath);
                return true;
            }

            // Parent folders are created first because ExtractToFile does not create them.
            // Overwrite is true, so extracting again replaces existing files.
            Directory.CreateDirectory(Path.GetDirectoryName(fullEntryPath));
            try
            {
                entry.ExtractToFile(fullEntryPath, true);

                return true;
            }
            catch (Exception ex)
            {
                LogMessage.PrintMessage(
                    "解壓縮檔案時發生錯誤EntryFullName： " + entry.FullName +
                    ", ex.Message: " + ex.Message + " "
                    + "\r\n"
                    + ex.StackTrace,
                    LogType.Error, nameof(ExtractEntry));
               
                
                return false;
                
            }
        }
        /// <summary>
        /// Renames every file in folderPath to a number plus its original extension and recurses
        /// into subfolders, which keep their own names. count is incremented before use, so the
        /// first entry becomes 2: "a.png" becomes "2.png". A file whose move fails is logged and
        /// skipped. Each recursive call starts numbering again at 2.
        /// </summary>
        public static void RenameFile(string folderPath)
        {
            string[] files = Directory.GetFileSystemEntries(folderPath);
            int count = 1;
            foreach (string file in files)
            {
                count++;
                string newFileName = string.Format("{0}{1}",count, Path.GetExtension(file));
                if (File.Exists(file))
                {
                    try
                    {
                        File.Move(file, Path.Combine(folderPath, newFileName));
                    }
                    catch (Exception ex)
                    {
                        LogMessage.PrintMessage(Path.GetFileName(file)+" 更名"+ex.Message  +"錯誤", LogType.Error, nameof(RenameFile));
                        continue;
                    }

                }
                else if (Directory.Exists(file))
                {
                    RenameFile(file);
                }
                LogMessage.PrintMessage($"已將 {Path.GetFileName(file)} 重新命名為 {newFileName}" + "\n", LogType.Information, nameof(RenameFile));
            }
        }
        /// <summary>
        /// Moves oldFolder to newFolder. Any existing newFolder is deleted first, and the method
        /// polls every 500 ms until it is gone so that MoveTo does not meet an existing
        /// destination. When oldFolder is missing, newFolder is deleted instead. Exceptions are
        /// logged and swallowed, and callers get no result either way.
        /// </summary>
        public static async Task RenameFolderAsync(string oldFolder, string newFolder)
        {               
            LogMessage.PrintMessage("嘗試將: " + oldFolder+" 更名為: "+newFolder, LogType.Information, nameof(RenameFolderAsync));
            
            try
            {
                if (Directory.Exists(oldFolder) == true)
                {
                    LogMessage.PrintMessage("舊資料夾已存在: " + oldFolder, LogType.Information, nameof(RenameFolderAsync));

                    if (Directory.Exists(newFolder)==true)
                    {
                        LogMessage.PrintMessage("新資料夾已存在: " + newFolder, LogType.Information, nameof(RenameFolderAsync));
                        TryClearErrorFile(newFolder);                    
                        while (Directory.Exists(newFolder))
                        {
                            LogMessage.PrintMessage("等待新資料夾: " + newFolder+ " 被完全刪除", LogType.Information, nameof(RenameFolderAsync));
                            await Task.Delay(500);
                        }                                      
                    }

                    LogMessage.PrintMessage("移動: " + oldFolder+"至: "+ newFolder, LogType.Information, nameof(RenameFolderAsync));
                    DirectoryInfo diSource = new DirectoryInfo(oldFolder);
                    diSource.MoveTo(newFolder);
                    return;
                }
                else
                {
                    LogMessage.PrintMessage("舊檔案不存在: " + oldFolder, LogType.Information, nameof(RenameFolderAsync));
                    TryClearErrorFile(newFolder);                  
                }

            }            
            catch (Exception ex)
            {               
                LogMessage.PrintMessage($"Rename失敗:{ex.Message} {ex.StackTrace} {ex.InnerException} {ex.Source}", LogType.Error, nameof(RenameFolderAsync));
                
            }            
        }
        /// <summary>
        /// Starts the executable hidden, with its own folder as the working directory, optionally
        /// with the "runas" verb. A start failure is only logged. When shutDown is true, the
        /// current WPF application exits whether or not the process started.
        /// </summary>
        public static void StartProcess(string ExefileName,bool asAdmin=false, bool shutDown = true,string arg="")
        {
            LogMessage.PrintMessage("啟動"+ ExefileName+ "應用程式", LogType.Information, nameof(StartProcess));
            ProcessStartInfo psi = new ProcessStartInfo()
            {
                FileName = ExefileName,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                WorkingDirectory = Path.GetDirectoryName(ExefileName)
            };
            if (!string.IsNullOrEmpty(arg))
            {
                psi.Arguments = arg;
            }
            if (asAdmin)
            {
                psi.Verb = "runas";
            }
            try
            {
                Process.Start(psi);
            }
            catch(Exception ex)
            {
                LogMessage.PrintMessage($"無法啟動應用程式：{ex.Message}"+"\r\n"+ex.StackTrace, LogType.Error, nameof(StartProcess));
            }
            if (shutDown)
            {
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Searches path and all its subfolders for files matching name, which may hold wildcards,
        /// and returns the one with the latest last-write time. Returns null when nothing matches.
        /// </summary>
        public static string FindClassSwiftLastestExe(string path, string name)
        {
            var files = Directory.GetFiles(path, name, SearchOption.AllDirectories);
            if (files.Length > 0)
            {
                string latestClassSwift = files.OrderByDescending(f => File.GetLastWriteTime(f)).First();
                LogMessage.PrintMessage($"最新的 ClassSwiftLauncher.exe 應用程式位於：{latestClassSwift}", LogType.Information, nameof(FindClassSwiftLastestExe));
                return latestClassSwift;
            }
            else
            {
                LogMessage.PrintMessage("未找到 ClassSwiftLauncher.exe 應用程式。", LogType.Information, nameof(FindClassSwiftLastestExe));
                return null;
            }
        }
        /// <summary>
        /// Reads the file version of fileName under PathProvider.ClassSwiftPath. Returns an empty
        /// string when that file does not exist.
        /// </summary>
        public static string FindExecutableFileVersion(string fileName)
        {
            string path = Path.Combine(PathProvider.ClassSwiftPath, fileName);
            string version = "";


            if (File.Exists(path))
            {
                version = FileVersionInfo.GetVersionInfo(path).FileVersion;

            }
            return version;


        }

        /// <summary>
        /// Deletes the folder recursively if it exists. Unlike TryDeleteDirectoryRecursive, it does
        /// not catch exceptions, so a locked file throws to the caller; RenameFolderAsync's catch
        /// handles that case there.
        /// </summary>
        public static void TryClearErrorFile(string folderPath)
        {
            if (Directory.Exists(folderPath))
            {
                Directory.Delete(folderPath, true);
            }
        }

        // 實作：嘗試遞迴刪除整個資料夾（不丟出例外），成功或資料夾不存在回傳 true
        public static bool TryDeleteDirectoryRecursive(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return true; // nothing to do
            try
            {
                if (!Directory.Exists(path)) return true; // already gone
                // 嘗試直接刪除
                Directory.Delete(path, true);
                // 若目錄不存在視為成功
                return !Directory.Exists(path);
            }
            catch (Exception ex)
            {
                // The failure is logged as a warning and reported as false, leaving any retry to
                // the caller.
                LogMessage.PrintMessage($"TryDeleteDirectoryRecursive 失敗 ({path}): {ex.Message}", LogType.Warning, nameof(TryDeleteDirectoryRecursive));
                return false;
            }
        }
    }
}
