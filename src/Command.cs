/*
 * Static helpers for the launcher's network, file and process work. The blocking GET and POST
 * calls share ReadResponse, which reads the body as UTF-8 and disposes the response. RequestJson
 * parses HttpGet's text as JSON and turns any failure into null, while HttpAsyncRequest runs a
 * request on a thread-pool thread and reports back through HttpCallback. Downloads and unzipping
 * run off the UI thread and hand their results back through the given window's Dispatcher. Several
 * helpers read ServerController.Instance, and checkMultiGameModData may change its selected game.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;

namespace MuLauncher
{
    /// <summary>
    /// HttpAsyncRequest calls this on a thread-pool thread, not the UI thread. respStr is ""
    /// whenever webEx is set, and statusCode stays 0 when no HTTP response arrived.
    /// </summary>
    public delegate void HttpCallback(object asyObj, string respStr, int statusCode, WebException webEx);

    public static class Command
    {
        //同步 POST 表单, 成功时返回应答内容, 失败时返回错误信息
        public static void HttpPost(string url, byte[] postData, out bool result, out string responseStr)
        {
            // Every exception lands in the catch, including the WebException that GetResponse
            // raises for an error status. The caller then gets result false and the exception
            // message, so a 404 gives a message containing "404".
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url.Trim());
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
                httpWebRequest.ContentLength = (long)postData.Length;
                // Expect100Continue is a process-wide ServicePointManager setting, so turning it
                // off here also affects every later request in the process. With it off, the body
                // is sent without waiting for a 100 Continue reply.
                ServicePointManager.Expect100Continue = false;
                using (Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    requestStream.Write(postData, 0, postData.Length);
                }
                // GetResponse throws for non-success statuses, so only successful replies reach
                // ReadResponse.
                responseStr = ReadResponse((HttpWebResponse)httpWebRequest.GetResponse());
                result = true;
            }
            catch (Exception ex)
            {
                responseStr = ex.Message;
                result = false;
            }
        }

        /// <summary>
        /// Unlike HttpPost, this lets exceptions reach the caller; RequestJson and
        /// ServerController.GetRoleInfoUrl catch them.
        /// </summary>
        public static string HttpGet(string url)
        {
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url.Trim());
            return ReadResponse((HttpWebResponse)httpWebRequest.GetResponse());
        }

        private static string ReadResponse(HttpWebResponse response)
        {
            // The using blocks close the response and its stream even when ReadToEnd throws.
            using (response)
            using (StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return streamReader.ReadToEnd();
            }
        }

        //异步请求(调用方只用 GET, postData 为空), 回调得到应答内容和状态码, 失败时得到状态码(无则0)和异常
        public static void HttpAsyncRequest(string url, string method, HttpCallback callback, object asyObj, string postData)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                string respStr = "";
                int statusCode = 0;
                WebException webEx = null;
                try
                {
                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url.Trim());
                    httpWebRequest.Method = method;
                    // A non-success status makes GetResponse throw, so a 404 is handled in the
                    // catch below and its status is read from ex.Response. A refused connection
                    // has no Response, so the status stays 0.
                    HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
                    statusCode = (int)response.StatusCode;
                    respStr = ReadResponse(response);
                }
                catch (WebException ex)
                {
                    HttpWebResponse response = ex.Response as HttpWebResponse;
                    statusCode = response != null ? (int)response.StatusCode : 0;
                    webEx = ex;
                }
                catch (Exception ex)
                {
                    // Other exceptions are wrapped, so the callback sees every failure as a
                    // WebException whose message is the original one.
                    webEx = new WebException(ex.Message, ex);
                }
                callback(asyObj, respStr, statusCode, webEx);
            });
        }

        public static ImageList RequestImage(string url)
        {
            return RequestJson<ImageList>(url);
        }

        public static NoticeList RequestNotice(string url)
        {
            return RequestJson<NoticeList>(url);
        }

        /// <summary>
        /// A null or empty url, a failed request and unparsable JSON all give null, so callers must
        /// check the result.
        /// </summary>
        private static T RequestJson<T>(string url) where T : class
        {
            if (string.IsNullOrEmpty(url))
                return null;
            try
            {
                return JsonConvert.DeserializeObject<T>(HttpGet(url));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void DownloadImage(string url, string filePath, Image image, Window window)
        {
            WebClient client = new WebClient();
            // Disposal happens inside the completion handler because DownloadFileAsync returns
            // before the download ends. A failed download leaves the Image unchanged and reports
            // nothing.
            client.DownloadFileCompleted += (sender, e) =>
            {
                client.Dispose();
                if (e.Error == null)
                    window.Dispatcher.Invoke((Action)(() => image.Source = new BitmapImage(new Uri(filePath))));
            };
            client.DownloadFileAsync(new Uri(url), filePath);
        }

        //后台下载, 在窗口线程里回调开始(总字节数)、进度(已下载字节数)和完成
        public static void DownloadHttpFile(string url, bool firstInstall, string filePath, string gamePath, string gameId, Window window,
            MainWindow.OnDownloadBegin begin, MainWindow.ProgressBarSetter progress, MainWindow.DownloadCompletedAction completed)
        {
            // started is captured by both handlers and only touched inside Dispatcher.Invoke, so
            // it lives on the UI thread. It makes begin run once, with the total size from the
            // first progress event, before the first progress call.
            bool started = false;
            WebClient client = new WebClient();
            client.DownloadProgressChanged += (sender, e) => window.Dispatcher.Invoke((Action)(() =>
            {
                if (!started)
                {
                    started = true;
                    begin(e.TotalBytesToReceive);
                }
                progress(e.BytesReceived);
            }));
            client.DownloadFileCompleted += (sender, e) =>
            {
                client.Dispose();
                window.Dispatcher.Invoke((Action)(() =>
                {
                    // On error the user sees a message and completed is never called.
                    if (e.Error != null)
                        MessageBox.Show("下载失败: " + e.Error.Message, "提示");
                    else
                        completed(filePath, gamePath, gameId);
                }));
            };
            client.DownloadFileAsync(new Uri(url.Trim()), filePath);
        }

        //后台解压到游戏目录, 删除下载的文件后在窗口线程里回调 success(gameId)
        public static void UnzipFile(string filePath, string gamePath, string gameId, Window window, Action<string> success)
        {
            // Extraction and deletion of the downloaded archive run on a pool thread. A failure in
            // either shows a message and skips success, so success runs only when both succeed.
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    //解压进度由 MainWindow 的计时器显示
                    Utils.ExtractZip(filePath, gamePath, new Action<double>(percent => { }));
                    File.Delete(filePath);
                }
                catch (Exception ex)
                {
                    window.Dispatcher.Invoke((Action)(() => MessageBox.Show("解压失败: " + ex.Message, "提示")));
                    return;
                }
                // This overload of Dispatcher.Invoke calls success(gameId) synchronously on the
                // window's thread and blocks this pool thread until it returns.
                window.Dispatcher.Invoke(success, gameId);
            });
        }

        public static void WriteLocalVersion(string gameId)
        {
            string path = Utils.getGameVersionPath(gameId);
            // Writes the server-side version object, ServerController.Instance._gameVersion, as
            // JSON over the game's local version file.
            File.WriteAllText(path, JsonConvert.SerializeObject(ServerController.Instance._gameVersion));
        }

        public static bool CheckDownload(string gameId)
        {
            string gameName = ServerController.Instance.GetGameName(gameId);
            // A game needs a download when its start file is missing. For a gameId that is not in
            // the module list, GetGameName gives "" and the path is built from that.
            return !File.Exists(Utils.getGameStartPath(gameId, gameName));
        }

        public static bool CheckUpdate(string localVersion, string serverVersion)
        {
            // This is true only when cmpVersion returns exactly 1. CheckGameUpdate passes the
            // local version first and the server version second.
            return Utils.cmpVersion(localVersion, serverVersion) == 1;
        }

        public static void StartProcess(string path, string[] args)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(path);
            startInfo.WorkingDirectory = Path.GetDirectoryName(path);
            // Null entries are dropped before joining with single spaces, so {"-a", null, "b"}
            // gives "-a b". Arguments are not quoted, so an argument that contains a space reaches
            // the program as two.
            startInfo.Arguments = string.Join(" ", args.Where(arg => arg != null));
            Process.Start(startInfo);
        }

        //完整下载前把游戏目录里已有的字体文件改名为 .bak, 让新包写入自己的字体
        public static void RenameFontFile(string gameId)
        {
            string gamePath = Utils.getGameFilePath(gameId);
            if (!Directory.Exists(gamePath))
                return;
            string[] fontExts = new string[] { ".ttf", ".ttc", ".otf", ".fon" };
            // The search covers every subfolder. Comparing the lower-cased extension also catches
            // names such as ".TTF".
            foreach (string file in Directory.GetFiles(gamePath, "*", SearchOption.AllDirectories))
            {
                if (!fontExts.Contains(Path.GetExtension(file).ToLower()))
                    continue;
                try
                {
                    // Any old backup is deleted first because File.Move throws when the target
                    // exists. Errors are swallowed per file, so the remaining fonts are still
                    // renamed.
                    string bakPath = file + ".bak";
                    if (File.Exists(bakPath))
                        File.Delete(bakPath);
                    File.Move(file, bakPath);
                }
                catch (Exception)
                {
                }
            }
        }

        public static void RequestRoleInfo(string url)
        {
            if (string.IsNullOrEmpty(url))
                return;
            // The response body is ignored and only failures are logged; the status is 0 when no
            // response arrived.
            HttpAsyncRequest(url, "GET", (asyObj, respStr, statusCode, webEx) =>
            {
                if (webEx != null)
                    Utils.WriteLog("roleinfo " + statusCode + " " + webEx.Message);
            }, null, "");
        }

        //多游戏时确保所选游戏在列表里, 否则选第一个
        public static void checkMultiGameModData()
        {
            ServerController server = ServerController.Instance;
            // Does nothing when no list is loaded or it holds fewer than two games.
            if (server._modelList == null || server._modelList.modData == null || server._modelList.modData.Count < 2)
                return;
            if (server.GetModelDataByGame(server._selectGame) == null)
                server._selectGame = server._modelList.modData[0].id;
        }

        public static string GetSDKUrl()
        {
            return Define.SDK_URL;
        }

        public static string GetSDKSubject()
        {
            return Define.SDK_SUBJECT;
        }

        //查询串中平台不接受的特殊字符, 没有时返回 ""
        public static string GetErrorStr(string query)
        {
            // Each refused character is listed once, in the order it first appears:
            // "uname=a!b#c!&pwd=1" gives "!#". char.IsLetterOrDigit also accepts non-Latin letters
            // such as Chinese.
            StringBuilder stringBuilder = new StringBuilder();
            foreach (char c in query)
            {
                if (char.IsLetterOrDigit(c) || "=&_-".IndexOf(c) >= 0)
                    continue;
                if (stringBuilder.ToString().IndexOf(c) < 0)
                    stringBuilder.Append(c);
            }
            return stringBuilder.ToString();
        }
    }
}
