/*
 * Runs HttpClientManager against a local TestServer. It checks a version lookup through the static
 * VersionFilePath, including the 404 failure path, and a zip download whose saved bytes and
 * progress are compared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace ClassSwiftLauncher.Tests;

public class HttpClientManagerTests
{
    [Fact]
    public async Task GetClassSwiftVersion_ReadsVersionFromServedFile()
    {
        var files = new Dictionary<string, byte[]> { ["version.json"] = Encoding.UTF8.GetBytes("{\"classSwiftVersion\": \"2.5.1\"}") };
        using var server = new TestServer(files);
        HttpClientManager.VersionFilePath = server.BaseUrl + "version.json";

        Assert.Equal("2.5.1", await HttpClientManager.GetClassSwiftVersion());

        HttpClientManager.VersionFilePath = server.BaseUrl + "missing.json";
        // missing.json is not served, so the server answers 404, and the lookup must throw exactly
        // Exception, not a subtype.
        await Assert.ThrowsAsync<Exception>(() => HttpClientManager.GetClassSwiftVersion());
    }

    [Fact]
    public async Task DownloadZip_SavesServedBytesAndReportsProgress()
    {
        // 50,000 bytes cycling through 0 to 255 expose a truncated or reordered save. Bin_temp
        // does not exist yet, so DownloadZip must create it.
        byte[] payload = Enumerable.Range(0, 50000).Select(i => (byte)i).ToArray();
        using var server = new TestServer(new Dictionary<string, byte[]> { ["ClassSwift.zip"] = payload });
        string folder = Path.Combine(TestServer.NewTempFolder(), "Bin_temp");
        var progress = new ProgressRecorder();

        bool saved = await HttpClientManager.DownloadZip(server.BaseUrl + "ClassSwift.zip", folder, "ClassSwift.zip", progress);

        Assert.True(saved);
        Assert.Equal(payload, File.ReadAllBytes(Path.Combine(folder, "ClassSwift.zip")));
        Assert.Equal(100f, progress.Values.Last());
    }
}
