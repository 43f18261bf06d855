/*
 * Tests FileManager's zip extraction, folder replacement and newest-executable search on real
 * files in fresh temp folders. MakeZip writes each entry's own name as its text so contents can be
 * checked by path, and ProgressRecorder captures the reported progress.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace ClassSwiftLauncher.Tests;

public class FileManagerTests
{
    private static string MakeZip(string folder, params string[] entryNames)
    {
        string zipPath = Path.Combine(folder, "ClassSwift.zip");
        // The archive must be disposed before its path is returned, because the zip's central
        // directory is written on dispose.
        using (var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
        {
            foreach (string name in entryNames)
            {
                using var writer = new StreamWriter(archive.CreateEntry(name).Open());
                writer.Write(name);
            }
        }
        return zipPath;
    }

    /// <summary>
    /// Runs with and without deletion. Both runs require nested folders to be created from the
    /// entry path, a final progress value of 100, and the zip to remain exactly when deleteZip is
    /// false.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ExtractZIPWithProgress_WritesNestedEntriesAndDeletesZipOnlyWhenAsked(bool deleteZip)
    {
        string folder = TestServer.NewTempFolder();
        string zipPath = MakeZip(folder, "ClassSwift.exe", "lib/sub/data.txt");
        var progress = new ProgressRecorder();

        Assert.True(FileManager.ExtractZIPWithProgress(zipPath, folder, progress, deleteZipFileAfterExtraction: deleteZip));

        Assert.Equal("lib/sub/data.txt", File.ReadAllText(Path.Combine(folder, "lib", "sub", "data.txt")));
        Assert.True(File.Exists(Path.Combine(folder, "ClassSwift.exe")));
        Assert.Equal(100f, progress.Values.Last());
        Assert.Equal(!deleteZip, File.Exists(zipPath));
    }

    [Fact]
    public void ExtractZIPWithProgress_RefusesEntryOutsideFolderAndMissingZip()
    {
        string folder = TestServer.NewTempFolder();
        string destination = Path.Combine(folder, "Bin_temp");
        // ../x.txt would resolve outside Bin_temp, so extraction must fail and write nothing
        // there. A missing zip must also return false rather than throw.
        string zipPath = MakeZip(folder, "../x.txt");

        Assert.False(FileManager.ExtractZIPWithProgress(zipPath, destination));
        Assert.False(File.Exists(Path.Combine(folder, "x.txt")));

        Assert.False(FileManager.ExtractZIPWithProgress(Path.Combine(folder, "missing.zip"), destination));
    }

    [Fact]
    public async Task RenameFolderAsync_ReplacesExistingTargetFolder()
    {
        string folder = TestServer.NewTempFolder();
        string appPath = Directory.CreateDirectory(Path.Combine(folder, "Bin")).FullName;
        string oldPath = Directory.CreateDirectory(Path.Combine(folder, "Bin_old")).FullName;
        File.WriteAllText(Path.Combine(appPath, "new.txt"), "new");
        File.WriteAllText(Path.Combine(oldPath, "stale.txt"), "stale");

        // Bin_old already holds a stale file, so the source folder must vanish and only its own
        // files may remain under the target.
        await FileManager.RenameFolderAsync(appPath, oldPath);

        Assert.False(Directory.Exists(appPath));
        Assert.True(File.Exists(Path.Combine(oldPath, "new.txt")));
        Assert.False(File.Exists(Path.Combine(oldPath, "stale.txt")));
    }

    [Fact]
    public void FindClassSwiftLastestExe_ReturnsNewestMatchOrNull()
    {
        string folder = TestServer.NewTempFolder();
        Assert.Null(FileManager.FindClassSwiftLastestExe(folder, "ClassSwift.exe"));

        string older = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "a")).FullName, "ClassSwift.exe");
        string newer = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "b")).FullName, "ClassSwift.exe");
        File.WriteAllText(newer, "");
        File.WriteAllText(older, "");
        // The older file is written last and then back-dated, so the result depends on last-write
        // time, not on write order.
        File.SetLastWriteTime(older, DateTime.Now.AddDays(-1));

        Assert.Equal(newer, FileManager.FindClassSwiftLastestExe(folder, "ClassSwift.exe"));
    }
}
