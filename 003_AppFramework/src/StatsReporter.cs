using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

/// <summary>
/// Uploads one registered event to the statistics server: a POST of the event's JSON to the stats
/// URL, with its name, app id, pid, version and time in the query. The URL prefix is
/// AppConstants.UsStatsUrlPrefix unless the environment variable WAF_STATS_URL names another.
/// Registered events wait in Scheduler and are sent one after another by SendPending.
/// </summary>
internal class StatsReporter
{
    public const string StatsUrlVariable = "WAF_STATS_URL";

    private static readonly LockFreeQueue scheduler = new LockFreeQueue();

    private static readonly object sendLock = new object();

    private readonly EventRecord record;

    public StatsReporter(EventRecord record)
    {
        this.record = record;
    }

    public static StatsReporter Instance { get; set; }

    public static LockFreeQueue Scheduler
    {
        get { return scheduler; }
    }

    public static string UrlPrefix
    {
        get { return Environment.GetEnvironmentVariable(StatsUrlVariable) ?? AppConstants.UsStatsUrlPrefix; }
    }

    /// <summary>
    /// Sends every queued event; a caller that finds another sender at work waits for it.
    /// </summary>
    public static void SendPending()
    {
        lock (sendLock)
        {
            bool isEmpty = false;
            while (true)
            {
                StatsReporter reporter = (StatsReporter)scheduler.TryDequeue(ref isEmpty);
                if (isEmpty)
                {
                    break;
                }
                reporter.Upload();
            }
        }
    }

    /// <summary>
    /// A failed upload is logged, never thrown.
    /// </summary>
    public bool Upload()
    {
        try
        {
            string query = string.Format(CultureInfo.InvariantCulture, "name={0}&appid={1}&pid={2}&ver={3}&time={4}",
                Uri.EscapeDataString(record.Name), Uri.EscapeDataString(record.Edition ?? string.Empty), record.Build,
                Uri.EscapeDataString(record.Language ?? string.Empty), record.UnixTime);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(UrlPrefix + query);
            request.Method = "POST";
            request.UserAgent = HttpHelper.MsieUserAgent;
            request.ContentType = "application/json; charset=utf-8";
            request.Timeout = 30000;
            byte[] body = Encoding.UTF8.GetBytes(record.ToJson());
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                return response.StatusCode == HttpStatusCode.OK;
            }
        }
        catch (Exception exception)
        {
            Logger.Error("StatsReporter upload of " + record.Name + " failed: ", exception);
            return false;
        }
    }
}
