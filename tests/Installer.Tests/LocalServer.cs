/*
 * A test-local HTTP server on 127.0.0.1 in place of the install-info and statistics servers:
 * GET and HEAD serve the files put into Files by path, anything else gives 404; POST bodies are
 * kept in Posts by path.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Installer.Tests
{
    /// <summary>
    /// One instance serves one test; Dispose closes the listener and so ends the serving loop.
    /// </summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Files is a plain dictionary read by the serving task, so tests fill it before making any
        /// request; Posts is concurrent because the serving task writes it while the test reads it.
        /// </summary>
        public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();
        public ConcurrentQueue<KeyValuePair<string, string>> Posts { get; } = new ConcurrentQueue<KeyValuePair<string, string>>();
        public string BaseUrl { get; }

        public LocalServer()
        {
            // Port 0 lets the system choose a free port; the probe is stopped right away so
            // HttpListener can take that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // HttpListener prefixes must end in '/', and BaseUrl keeps it, so callers append plain
            // names such as "Data.zip".
            BaseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            // The loop runs on a pool thread without being awaited, so the constructor returns as
            // soon as the listener is started.
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Once Dispose closes the listener, this call throws, and the loop ends
                    // quietly through the catch.
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                // The key is the absolute path with its leading slash, so Files entries must look
                // like "/Data.zip".
                string path = context.Request.Url.AbsolutePath;
                if (context.Request.HttpMethod == "POST")
                {
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        Posts.Enqueue(new KeyValuePair<string, string>(path, reader.ReadToEnd()));
                    }
                }
                else if (Files.TryGetValue(path, out var content))
                {
                    // HEAD gets the length header without a body, which is all a size check needs.
                    context.Response.ContentLength64 = content.Length;
                    if (context.Request.HttpMethod != "HEAD")
                    {
                        context.Response.OutputStream.Write(content, 0, content.Length);
                    }
                }
                else
                {
                    // Any non-POST request for a path not in Files gets 404.
                    context.Response.StatusCode = 404;
                }

                // Closing sends the response; a POST gets the default 200 with an empty body.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
