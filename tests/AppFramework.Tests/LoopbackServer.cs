/*
 * Serves one request at a time on a background thread. Each request body is read in full and
 * recorded with its method, query and content type under a lock on Requests. The reply uses the
 * Status and Reply current at that moment, so a test can change them between requests, and Dispose
 * closes the listener, which ends the thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// An HTTP server on 127.0.0.1 for the tests: it records each request and answers with the
/// status and body the test sets.
/// </summary>
public sealed class LoopbackServer : IDisposable
{
    public class Request
    {
        public string Method;
        public string Query;
        public string ContentType;
        public byte[] Body;
        /// <summary>
        /// Decodes the body as UTF-8; binary bodies are read from Body instead.
        /// </summary>
        public string Text { get { return Encoding.UTF8.GetString(Body); } }
    }

    private readonly HttpListener listener = new HttpListener();
    private readonly Thread thread;
    /// <summary>
    /// Requests is also the lock object and the Monitor target that is pulsed after each add.
    /// </summary>
    public readonly List<Request> Requests = new List<Request>();
    public int Status = 200;
    public string Reply = "{}";
    public readonly string Url;

    public LoopbackServer()
    {
        Url = "http://127.0.0.1:" + FreePort() + "/";
        listener.Prefixes.Add(Url);
        listener.Start();
        thread = new Thread(Serve) { IsBackground = true };
        thread.Start();
    }

    /// <summary>
    /// Binding port 0 lets the operating system choose an unused port, which is read and then
    /// released for the caller to use.
    /// </summary>
    public static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            // GetContext throws once the listener is closed, which is how Dispose ends this loop.
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            MemoryStream body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            lock (Requests)
            {
                Requests.Add(new Request { Method = context.Request.HttpMethod, Query = context.Request.Url.Query, ContentType = context.Request.ContentType, Body = body.ToArray() });
                Monitor.PulseAll(Requests);
            }
            // Reply and Status are read here, once per request.
            byte[] reply = Encoding.UTF8.GetBytes(Reply);
            context.Response.StatusCode = Status;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Close();
    }
}
