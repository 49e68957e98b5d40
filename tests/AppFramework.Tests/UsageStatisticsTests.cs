/*
 * Checks that usage data collected through USExpData is posted to a loopback HTTP server, whose
 * address the test places in the StatsReporter environment variable. WithServer sets that variable
 * for one test and clears it afterwards, and Query splits a recorded request's query string into
 * decoded pairs for the assertions. The variable and USExpData are process-wide, so the tests
 * share one xUnit collection, which runs its tests one at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Syromex.AppFramework.Collect;
using Syromex.AppFramework.Foundation;
using Xunit;

[Collection("usage statistics")]
public class UsageStatisticsTests
{
    private static void WithServer(Action<LoopbackServer> test)
    {
        using (LoopbackServer server = new LoopbackServer())
        {
            Environment.SetEnvironmentVariable(StatsReporter.StatsUrlVariable, server.Url + "stats/?");
            try
            {
                test(server);
            }
            finally
            {
                // Cleared in finally, so a failed assertion still leaves later tests with no
                // address set.
                Environment.SetEnvironmentVariable(StatsReporter.StatsUrlVariable, null);
            }
        }
    }

    private static System.Collections.Generic.Dictionary<string, string> Query(LoopbackServer.Request request)
    {
        // Example: "?name=usage&appid=app-7" gives name=usage and appid=app-7. Only the values are
        // unescaped. A repeated key makes ToDictionary throw, and a pair without "=" fails at
        // p[1].
        return request.Query.TrimStart('?').Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));
    }

    [Fact]
    public void CollectedUnitsAreUploadedOnStop()
    {
        WithServer(server =>
        {
            USExpData.Start("app-7", 12, "3.1");
            WSDataUnit unit = new WSDataUnit("usage");
            unit.Append("text", "Zoë");
            unit.Append("int", 5);
            unit.Append("long", 6000000000L);
            unit.Append("double", 1.5);
            unit.Append("float", 2.5f);
            unit.Append("bool", true);
            // An empty key is left out of both the JSON body and the XML checked below.
            unit.Append("", "dropped");
            WSDataObject item = unit.CreateObject();
            item.Append("child", "c");
            unit.Append(item);
            USExpData.Collect(unit);
            WSDataUnit own = new WSDataUnit("own");
            own.Append("x", 1);
            // The second request still carries app-7 and 12, so the app id and pid given here do
            // not replace those passed to Start.
            USExpData.Collect(own, "other-app", 0, "9.9");
            USExpData.Stop();

            Assert.Equal(2, server.Requests.Count);
            Assert.All(server.Requests, r => Assert.Equal("POST", r.Method));
            var query = Query(server.Requests[0]);
            Assert.Equal("usage", query["name"]);
            Assert.Equal("app-7", query["appid"]);
            Assert.Equal("12", query["pid"]);
            Assert.Equal("3.1", query["ver"]);
            // The time is in Unix seconds and passes if it is within 600 seconds of the test
            // machine's clock.
            Assert.True(Math.Abs(long.Parse(query["time"]) - DateTimeOffset.UtcNow.ToUnixTimeSeconds()) < 600);
            JObject body = JObject.Parse(server.Requests[0].Text);
            Assert.Equal("Zoë", (string)body["text"]);
            Assert.Equal(5, (int)body["int"]);
            Assert.Equal(6000000000L, (long)body["long"]);
            Assert.Equal(1.5, (double)body["double"]);
            // The float goes out as a JSON number and is read back here as a double.
            Assert.Equal(2.5, (double)body["float"]);
            Assert.True((bool)body["bool"]);
            // There are six keys, so the nested item is missing from the JSON even though it
            // appears in the XML below.
            Assert.Equal(6, body.Count);
            Assert.Equal("<?xml version=\"1.0\" encoding=\"UTF-8\"?><usage><text>Zoë</text><int>5</int><long>6000000000</long><double>1.5</double><float>2.5</float><bool>True</bool><item><child>c</child></item></usage>", unit.GetContent());
            var ownQuery = Query(server.Requests[1]);
            Assert.Equal("app-7", ownQuery["appid"]);
            Assert.Equal("12", ownQuery["pid"]);

            // Units collected after Stop are not uploaded, not even by a second Stop.
            WSDataUnit late = new WSDataUnit("late");
            late.Append("x", 1);
            USExpData.Collect(late);
            USExpData.Stop();
            Assert.Equal(2, server.Requests.Count);
        });
    }

    [Fact]
    public void ChildRecordsPendingFilesAndAServerThatIsDown()
    {
        string folder = Path.Combine(Path.GetTempPath(), "pending-" + Guid.NewGuid().ToString("N"));
        WithServer(server =>
        {
            // When Start is given a folder, Collect writes one pending file and Stop uploads it
            // and deletes it.
            USExpData.Start(folder, "app-8", 3, "1.0");
            WSDataUnit list = new WSDataUnit("list");
            foreach (string name in new[] { "a", "b" })
            {
                WSDataObject item = list.CreateObject();
                item.Append("name", name);
                list.Append(item);
            }
            list.Append("ignored", 1);
            // Here the app id and pid passed to Collect do reach the request. The body is a JSON
            // array of the two child objects, and the scalar "ignored" is not in it.
            USExpData.Collect(list, "app-9", 4, "2.0");
            Assert.Single(Directory.GetFiles(folder));
            USExpData.Stop();
            Assert.Empty(Directory.GetFiles(folder));
            var query = Query(server.Requests.Single());
            Assert.Equal("app-9", query["appid"]);
            Assert.Equal("4", query["pid"]);
            JArray body = JArray.Parse(server.Requests[0].Text);
            Assert.Equal(new[] { "a", "b" }, body.Select(i => (string)i["name"]));
        });
        Directory.Delete(folder, true);

        StringWriter log = new StringWriter();
        TextWriterTraceListener listener = new TextWriterTraceListener(log);
        Trace.Listeners.Add(listener);
        // FreePort supplies a port that nothing listens on, so every upload fails.
        Environment.SetEnvironmentVariable(StatsReporter.StatsUrlVariable, "http://127.0.0.1:" + LoopbackServer.FreePort() + "/stats/?");
        try
        {
            USExpData.Start("app-down", 1, "1.0");
            USExpData.Collect("event-only", "app-down", 1, "1.0");
            WSDataUnit unit = new WSDataUnit("down");
            unit.Append("x", 1);
            USExpData.Collect(unit);
            USExpData.Stop();
        }
        finally
        {
            Trace.Listeners.Remove(listener);
            Environment.SetEnvironmentVariable(StatsReporter.StatsUrlVariable, null);
        }
        // Stop returned normally, so each failed upload shows up only as a trace message naming
        // the unit.
        Assert.Contains("upload of event-only failed", log.ToString());
        Assert.Contains("upload of down failed", log.ToString());
    }
}
