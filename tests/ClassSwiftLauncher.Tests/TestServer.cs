/*
 * TestServer serves a fixed name-to-bytes map over HTTP on a loopback port. NewTempFolder gives
 * each test a unique empty folder, and ProgressRecorder keeps every reported value in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ClassSwiftLauncher.Tests;

// 以 loopback 的 HttpListener 代替下載伺服器：有的檔案回傳內容，其餘 404
public sealed class TestServer : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();

    public string BaseUrl { get; }

    public TestServer(Dictionary<string, byte[]> files)
    {
        // A TcpListener bound to port 0 gets a free port from the system, then releases it so the
        // HttpListener can claim it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        BaseUrl = $"http://127.0.0.1:{port}/";
        _listener.Prefixes.Add(BaseUrl);
        _listener.Start();
        // The accept loop runs in the background and ends when GetContextAsync throws after
        // Dispose closes the listener.
        Task.Run(async () =>
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch { return; }

                // The request path without its leading slash is the key, so a request for
                // /version.json finds "version.json".
                if (files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out byte[] body))
                {
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        });
    }

    public static string NewTempFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "ClassSwiftLauncherTests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    public void Dispose() => _listener.Close();
}

public sealed class ProgressRecorder : IProgress<float>
{
    public List<float> Values { get; } = new List<float>();

    public void Report(float value)
    {
        // The lock guards against progress being reported from another thread while the list is
        // being added to.
        lock (Values) Values.Add(value);
    }
}
