/*
 * Runs a small HTTP server on a free loopback port: a background loop takes each request, records
 * its path and body in the two queues, and replies with the status and bytes the constructor's
 * answer function returns for that path. Dispose stops the listener, waits for the loop to finish,
 * then closes it.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Game.Tests
{
    /// <summary>
    /// A map or lookup server on this machine: answers each request path with the status and body given for it.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Task _serving;

        public string Url { get; }
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();
        public ConcurrentQueue<string> Bodies { get; } = new ConcurrentQueue<string>();

        public LocalServer(Func<string, (int status, byte[] body)> answer)
        {
            // Port 0 lets the OS pick a free port; the probe is stopped at once so HttpListener
            // can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://localhost:{((IPEndPoint)probe.LocalEndpoint).Port}";
            probe.Stop();
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            _serving = Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await _listener.GetContextAsync();
                    }
                    catch (Exception) when (!_listener.IsListening)
                    {
                        return;
                    }
                    Requests.Enqueue(context.Request.Url.AbsolutePath);
                    // Latin1 turns each byte into exactly one char, so any body bytes can be
                    // recorded as a string.
                    Bodies.Enqueue(await new StreamReader(context.Request.InputStream, System.Text.Encoding.Latin1).ReadToEndAsync());
                    var (status, body) = answer(context.Request.Url.AbsolutePath);
                    context.Response.StatusCode = status;
                    await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                    context.Response.Close();
                }
            });
        }

        public void Dispose()
        {
            _listener.Stop();
            _serving.Wait();
            _listener.Close();
        }
    }
}
