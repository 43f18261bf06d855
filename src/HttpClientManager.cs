/*
 * Downloads the launcher's files over HTTP: a JSON version file, and ZIP archives saved to disk
 * with percentage progress. All requests share one lazily created HttpClient that carries a fixed
 * User-Agent. Responses are requested with headers only, so SaveFileAsync can stream the body in 8
 * KB blocks under a 20-second stall timeout. HTTP status errors surface as wrapped exceptions,
 * while failures during writing come back as false.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace ClassSwiftLauncher
{
    internal class HttpClientManager
    {
        public static string ClassSwiftVersion= "";

        // 版本檔案路徑
        public static string VersionFilePath = $"{Properties.Settings.Default.S3Url}{Properties.Settings.Default.VersionFile}";
       
        public static string UserAgent = "WPF Windows Launcher";

        private static HttpClient client;
        /// <summary>
        /// Created on first access. UserAgent is read only at that point, so assigning UserAgent
        /// later does not change the header. The one instance is reused for every request.
        /// </summary>
        private static HttpClient Client
        {
            get
            {
                if (client == null)
                {
                    client = new HttpClient();
                    client.DefaultRequestHeaders.UserAgent.ParseAdd(UserAgent);
                }
                return client;
            }
        }

        // 停滯超時：若超過此時間完全沒有新資料（每次讀取 block 完成算一次活動），視為網路中斷
        private static readonly TimeSpan StallTimeout = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Expects a JSON object with a classSwiftVersion property; for example,
        /// {"classSwiftVersion":"1.2.3"} returns "1.2.3". A non-success status, invalid JSON or a
        /// missing property is logged and rethrown wrapped in an Exception whose InnerException
        /// holds the cause.
        /// </summary>
        public static async Task<string> GetClassSwiftVersion()
        {
            try
            {
               

                using var response = await DownloadFileAsync(VersionFilePath);
                response.EnsureSuccessStatusCode();
                string content = await response.Content.ReadAsStringAsync();
                dynamic versionData = JsonConvert.DeserializeObject(content);
                return versionData["classSwiftVersion"].ToString();


            }
            catch (Exception ex)
            {
                LogMessage.PrintMessage($"取得版本號時發生錯誤：{ex.Message}" + "\r\n" + ex.StackTrace, LogType.Error, nameof(GetClassSwiftVersion));
                throw new Exception(nameof(GetClassSwiftVersion) + " Error", ex);
            }
        }

        /// <summary>
        /// Returns the result of SaveFileAsync, which is false when streaming or writing fails.
        /// Request and status failures are instead logged and thrown wrapped, so callers must
        /// handle both outcomes.
        /// </summary>
        public static async Task<bool> DownloadZip(string downloadPath, string saveFilePath, string zipName, IProgress<float> progress = null)
        {
            try
            {
                LogMessage.PrintMessage($"下載檔案位置：{downloadPath} \n 儲存檔案位置：{saveFilePath} \n 壓縮檔名稱：{zipName}", LogType.Information, nameof(DownloadZip));
                using var response = await DownloadFileAsync( downloadPath);
                response.EnsureSuccessStatusCode();//失敗時拋錯誤異常，controll try catch
                var isSaved = await SaveFileAsync(response, saveFilePath, zipName, progress);
                LogMessage.PrintMessage($"結束{DateTime.Now}", LogType.Information, nameof(DownloadZip));
                return isSaved;
            }
            catch (Exception ex)
            {
                LogMessage.PrintMessage($"下載ZIP檔案時發生錯誤：{ex.Message}" + "\r\n" + ex.StackTrace, LogType.Error, nameof(DownloadZip));
                throw new Exception(nameof(DownloadZip)+" Error", ex);
            }
        }
        private static async Task<HttpResponseMessage> DownloadFileAsync(string url)
        {
            // ResponseHeadersRead 讓我們可以邊下載邊寫檔，並能更精準計算進度
            return await Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
        }
        /// <summary>
        /// Creates the folder if needed and overwrites any existing file with the same name.
        /// Progress is reported only when the server sent Content-Length: with 2,000,000 bytes in
        /// total, a first read of 8192 bytes reports about 0.41. Without that header, only the
        /// initial 0 is reported.
        /// </summary>
        private static async Task<bool> SaveFileAsync(HttpResponseMessage response,string directory, string fileName, IProgress<float> progress = null) 
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            string filePath = Path.Combine(directory, fileName);

            long? totalBytes = response.Content.Headers.ContentLength;
            long totalReadBytes = 0;
            byte[] buffer = new byte[8192];

            try
            {
                using (Stream contentStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    progress?.Report(0f);
                    while (true)
                    {
                        // 使用 CancellationTokenSource 控制超時延遲，避免網路斷線時無限停滯
                        int bytesRead;
                        using (var delayCts = new System.Threading.CancellationTokenSource())
                        {
                            var readTask = contentStream.ReadAsync(buffer, 0, buffer.Length);
                            var delayTask = Task.Delay(StallTimeout, delayCts.Token);
                            // Each read races a fresh 20-second delay. Whichever task finishes
                            // first decides whether the download is treated as stalled.
                            var completed = await Task.WhenAny(readTask, delayTask).ConfigureAwait(false);
                            if (completed != readTask)
                            {
                                // 嘗試強制釋放資源 (僅釋放本地管理資源，不等待 readTask 完成避免卡死)
                                try { contentStream.Dispose(); } catch { }
                                try { response.Dispose(); } catch { }

                                // The abandoned read may still fault after disposal. Reading
                                // t.Exception marks that exception as observed, so it is not
                                // raised later as an unobserved task exception.
                                readTask.ContinueWith(t => { var _ = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
                                throw new TimeoutException($"下載停滯超過 {StallTimeout.TotalSeconds} 秒，網路可能已中斷");
                            }
                            // 釋放延遲任務（取消不必要的延遲，縮短下次檢查間隔）
                            delayCts.Cancel();
                            // readTask has already completed, so this await returns at once with
                            // the byte count or rethrows the read's error.
                            bytesRead = await readTask.ConfigureAwait(false);
                        }

                        // A read that returns 0 bytes marks the end of the body.
                        if (bytesRead == 0) break; // EOF
                        await fileStream.WriteAsync(buffer, 0, bytesRead).ConfigureAwait(false);
                        totalReadBytes += bytesRead;
                        if (totalBytes.HasValue)
                        {
                            var percentage = (float)totalReadBytes / totalBytes.Value * 100;
                            progress?.Report(percentage);
                        }                      
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessage.PrintMessage($"儲存檔案失敗：{ex.Message}" + "\r\n" + ex.StackTrace, LogType.Error, nameof(SaveFileAsync));
                return false;
            }
            return true;
        }

    }
}
