/*
 * Test HTTP server on a free loopback port. Pages registered by path are served with status 200
 * and their JSON; other paths get 404 and "not found". Every POST body is recorded in Posted. A
 * background thread serves one request at a time until Dispose closes the listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MuLauncher.Tests
{
    // 测试用门户: 在 127.0.0.1 的空闲端口上按路径返回测试写好的 JSON, 记下收到的 POST 内容
    public class PortalServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, string> _pages = new Dictionary<string, string>();
        public readonly List<string> Posted = new List<string>();
        public readonly string Url;

        public PortalServer()
        {
            // Binding a TcpListener to port 0 makes the OS pick a free port, which is released
            // again so HttpListener can claim it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Page(string path, string json)
        {
            // The lock is needed because Serve reads _pages on its own thread. Registering the
            // same path again replaces its JSON.
            lock (_pages) _pages[path] = json;
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, which ends the serving
                // thread.
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                // The leading slash is dropped, so pages are keyed like "modlist.json". Query
                // strings are not part of AbsolutePath.
                string path = context.Request.Url.AbsolutePath.TrimStart('/');
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    string body = reader.ReadToEnd();
                    if (context.Request.HttpMethod == "POST")
                        lock (Posted) Posted.Add(body);
                }
                string json;
                lock (_pages) _pages.TryGetValue(path, out json);
                context.Response.StatusCode = json != null ? 200 : 404;
                byte[] bytes = Encoding.UTF8.GetBytes(json ?? "not found");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
