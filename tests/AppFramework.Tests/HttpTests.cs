/*
 * Runs HttpJsonRequestTask against a LoopbackServer and checks both sides. On the server side it
 * checks what arrived: the method, the content type and the encoded body. On the task side it
 * checks how the reply or failure maps to the status, error code and error text. It also checks
 * HttpHelper's Range header rules on requests that are never sent, the Host header collection, and
 * the default proxy built from the proxy settings key under the current user.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Syromex.AppFramework.Tasks;
using Xunit;

public class HttpTests
{
    /// <summary>
    /// Sets the server's reply before making the task, then starts it with true. Callers read the
    /// outcome right after Start returns, so they rely on the request having finished by then.
    /// </summary>
    private static HttpJsonRequestTask Run(LoopbackServer server, string reply, params FlaggedJsonProperty[] fields)
    {
        server.Reply = reply;
        HttpJsonRequestTask task = new HttpJsonRequestTask(server.Url + "api", fields);
        task.Start(true);
        return task;
    }

    [Fact]
    public void FormAndMultipartPostsReachTheServerAndTheReplyIsParsed()
    {
        using (LoopbackServer server = new LoopbackServer())
        {
            // A space becomes %20, & becomes %26, and ü is sent as its two UTF-8 bytes, %C3%BC.
            HttpJsonRequestTask form = Run(server, "{\"status\":\"ok\",\"id\":7}", new FlaggedJsonProperty("name", "a b&c"), new FlaggedJsonProperty("city", "Zürich"));
            Assert.Equal(TaskCompletedStatus.Success, ((IAsyncTask)form).CompletedStatus);
            Assert.Equal(7, form.ResponseJson.Value<int>("id"));
            // The task's Result is the same object as ResponseJson.
            Assert.Same(form.ResponseJson, ((IAsyncTask)form).Result);
            Assert.Equal("POST", server.Requests[0].Method);
            Assert.Equal(HttpHelper.FormUrlEncodedContentType, server.Requests[0].ContentType);
            Assert.Equal("name=a%20b%26c&city=Z%C3%BCrich", server.Requests[0].Text);

            // 70000 bytes of i*7 cover every byte value. The body is decoded as ISO-8859-1, which
            // maps each byte to one character, so the binary content can be searched as text.
            byte[] fileData = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7)).ToArray();
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, fileData);
            byte[] streamData = Encoding.ASCII.GetBytes("from a COM stream");
            // A part from a path is named after the file. A part from a stream is named after its
            // field and typed application/octet-stream. A part with neither a path nor a stream is
            // left out.
            HttpJsonRequestTask multipart = Run(server, "{}",
                new FlaggedJsonProperty("title", "report"),
                new FileContentJsonProperty("file", null, path),
                new FileContentJsonProperty("memo", new ComStreamAdapter(new MemoryStream(streamData)), null),
                new FileContentJsonProperty("empty", null, null));
            File.Delete(path);
            Assert.True(((IAsyncTask)multipart).IsSuccessCompleted);
            LoopbackServer.Request received = server.Requests[1];
            Assert.StartsWith("multipart/form-data; boundary=", received.ContentType);
            string body = Encoding.GetEncoding("ISO-8859-1").GetString(received.Body);
            Assert.Contains("name=\"title\"\r\n\r\nreport\r\n", body);
            Assert.Contains("filename=\"" + Path.GetFileName(path) + "\"", body);
            Assert.Contains(Encoding.GetEncoding("ISO-8859-1").GetString(fileData), body);
            Assert.Contains("name=\"memo\"; filename=\"memo\"\r\nContent-Type: application/octet-stream\r\n\r\nfrom a COM stream\r\n", body);
            Assert.DoesNotContain("\"empty\"", body);

            // With no fields the task sends a GET. Index 2 relies on the server recording requests
            // in the order they arrive.
            Run(server, "{}");
            Assert.Equal("GET", server.Requests[2].Method);
        }
    }

    [Fact]
    public void RepliesAndFailuresMapToTheTaskOutcome()
    {
        using (LoopbackServer server = new LoopbackServer())
        {
            // A status of pending or timeout maps to Timeout and error maps to Failed, while an
            // unknown status such as later counts as success.
            Assert.Equal(TaskCompletedStatus.Timeout, ((IAsyncTask)Run(server, "{\"status\":\"pending\"}")).CompletedStatus);
            Assert.Equal(TaskCompletedStatus.Timeout, ((IAsyncTask)Run(server, "{\"status\":\"timeout\"}")).CompletedStatus);
            Assert.Equal(TaskCompletedStatus.Failed, ((IAsyncTask)Run(server, "{\"status\":\"error\"}")).CompletedStatus);
            Assert.True(((IAsyncTask)Run(server, "{\"status\":\"later\"}")).IsSuccessCompleted);
            // An error member that is null does not fail the task. An error object does, and its
            // code and msg become ErrorCode and ErrorText.
            Assert.True(((IAsyncTask)Run(server, "{\"status\":\"ok\",\"error\":null}")).IsSuccessCompleted);

            IAsyncTask error = Run(server, "{\"status\":\"ok\",\"error\":{\"code\":42,\"msg\":\"no such user\"}}");
            Assert.Equal(TaskCompletedStatus.Failed, error.CompletedStatus);
            Assert.Equal(42, error.ErrorCode);
            Assert.Equal("no such user", error.ErrorText);

            // Text after the closing brace is ignored, so the JSON before it is still parsed; a
            // body that is not JSON at all fails.
            HttpJsonRequestTask trailing = Run(server, "{\"status\":\"ok\",\"n\":1}<!-- cache -->");
            Assert.True(((IAsyncTask)trailing).IsSuccessCompleted);
            Assert.Equal(1, trailing.ResponseJson.Value<int>("n"));
            Assert.False(((IAsyncTask)Run(server, "not json")).IsSuccessCompleted);

            // An HTTP 500 fails the task with the status code as ErrorCode and a non-empty
            // ErrorText, whatever the body holds.
            server.Status = 500;
            IAsyncTask failing = Run(server, "{}");
            Assert.Equal(TaskCompletedStatus.Failed, failing.CompletedStatus);
            Assert.Equal(500, failing.ErrorCode);
            Assert.False(string.IsNullOrEmpty(failing.ErrorText));
        }

        // FreePort returns a port that was free a moment ago and now has no listener. The
        // connection is refused, and WebExceptionStatus.ConnectFailure becomes the error code.
        HttpJsonRequestTask refused = new HttpJsonRequestTask("http://127.0.0.1:" + LoopbackServer.FreePort() + "/");
        refused.Start(true);
        Assert.Equal(TaskCompletedStatus.Failed, ((IAsyncTask)refused).CompletedStatus);
        Assert.Equal((int)WebExceptionStatus.ConnectFailure, ((IAsyncTask)refused).ErrorCode);
    }

    [Fact]
    public void RangeHeadersAreWrittenAndCheckedByTheirRules()
    {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1/file");
        // The first range sets the header. TryAddRange with the unit in another case appends to
        // the same bytes list.
        HttpHelper.SetByteRange(request, 0, 99);
        Assert.Equal("bytes=0-99", request.Headers["Range"]);
        Assert.True(HttpHelper.TryAddRange(request, "BYTES", "200", "299"));
        Assert.Equal("bytes=0-99,200-299", request.Headers["Range"]);
        // Another unit is not allowed next to an existing byte range: TryAddRange returns false
        // and SetRange throws InvalidOperationException.
        Assert.False(HttpHelper.TryAddRange(request, "items", "1", "2"));
        Assert.Throws<InvalidOperationException>(() => HttpHelper.SetRange(request, "items", 1, 2));

        HttpWebRequest tail = (HttpWebRequest)WebRequest.Create("http://127.0.0.1/file");
        // A negative start gives a suffix range covering the last 500 bytes, while a positive
        // start gives an open range from 500 to the end.
        HttpHelper.SetByteRangeFrom(tail, -500);
        Assert.Equal("bytes=-500", tail.Headers["Range"]);
        HttpWebRequest from = (HttpWebRequest)WebRequest.Create("http://127.0.0.1/file");
        HttpHelper.SetRangeFrom(from, "items", 500);
        Assert.Equal("items=500-", from.Headers["Range"]);

        // The start may be neither after the end nor below zero. A unit containing a space is
        // rejected, and a null unit throws ArgumentNullException.
        Assert.Throws<ArgumentOutOfRangeException>(() => HttpHelper.SetByteRange(tail, 5, 1));
        Assert.Throws<ArgumentOutOfRangeException>(() => HttpHelper.SetByteRange(tail, -1, 1));
        Assert.Throws<ArgumentException>(() => HttpHelper.SetRange(tail, "by tes", 1, 2));
        Assert.Throws<ArgumentNullException>(() => HttpHelper.SetRangeFrom(tail, null, 1));

        // GetHeaderApplied stays false until ToString writes the Host header, and reads true
        // afterwards.
        HostHeaderCollection headers = new HostHeaderCollection("cluster.example");
        Assert.False(headers.GetHeaderApplied());
        Assert.Contains("Host: cluster.example", headers.ToString());
        Assert.True(headers.GetHeaderApplied());
    }

    [Fact]
    public void DefaultProxyFollowsTheProxySettings()
    {
        try
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ProxySettingsProvider.KeyPath))
            {
                key.SetValue("Mode", 1);
                key.SetValue("Host", "127.0.0.1");
                key.SetValue("Port", 3128);
                key.SetValue("UserName", "user");
                key.SetValue("Password", "secret");
                key.SetValue("Domain", "corp");
            }
            HttpHelper.InitializeDefaultProxy();
            WebProxy proxy = (WebProxy)WebRequest.DefaultWebProxy;
            Assert.Equal(new Uri("http://127.0.0.1:3128"), proxy.Address);
            NetworkCredential credential = (NetworkCredential)proxy.Credentials;
            Assert.Equal("user", credential.UserName);
            Assert.Equal("secret", credential.Password);
            Assert.Equal("corp", credential.Domain);

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ProxySettingsProvider.KeyPath))
            {
                // Without a Domain value the credential's domain is empty rather than null.
                key.DeleteValue("Domain");
            }
            HttpHelper.InitializeDefaultProxy();
            Assert.Equal("", ((NetworkCredential)WebRequest.DefaultWebProxy.Credentials).Domain);

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ProxySettingsProvider.KeyPath))
            {
                // Mode 0 turns the proxy off and leaves DefaultWebProxy null. The key is deleted
                // in finally, so later tests see no settings.
                key.SetValue("Mode", 0);
            }
            HttpHelper.InitializeDefaultProxy();
            Assert.Null(WebRequest.DefaultWebProxy);
        }
        finally
        {
            Registry.CurrentUser.DeleteSubKeyTree(ProxySettingsProvider.KeyPath, false);
        }
    }
}
