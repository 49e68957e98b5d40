/*
 * Builds a named event that carries either a flat set of key/value properties or a list of child
 * events, never both, and renders it as JSON. Its creation time is captured once in the
 * constructor. Register hands the record, at most once, to a new StatsReporter that becomes
 * StatsReporter.Instance and is queued on StatsReporter.Scheduler. Edition, build and language
 * fall back to AppDefaults.Instance when they are not set on the record.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Syromex.AppFramework.Foundation;

internal class EventRecord
{
    private Dictionary<string, object> properties;

    private List<EventRecord> children;

    private string name;

    private bool registered;

    private long timestamp;

    private long unixTime;

    private string edition;

    private int build;

    private string language;

    public EventRecord(string name)
    {
        this.name = name;
        // UTC ticks less a fixed offset; unixTime is this value divided by a fixed factor, and
        // both are computed once, so they never change afterwards.
        this.timestamp = (DateClock.CurrentTime().ToUniversalTime().Ticks - 0x89f7ff5f7b58000L);
        this.unixTime = this.timestamp / 0x989680L;
    }

    public EventRecord(string name, string edition, int build, string language) : this(name)
    {
        this.edition = edition;
        this.build = build;
        this.language = language;
    }

    public void AddProperty(string key, object value)
    {
        // Once a record has children, new properties are silently ignored, and AddChild applies
        // the mirror rule, so the first kind added fixes the record's shape.
        if (this.children != null)
        {
            return;
        }
        if (this.properties == null)
        {
            this.properties = new Dictionary<string, object>();
        }
        // A repeated key overwrites the earlier value instead of throwing; a null key throws from
        // the dictionary.
        if (this.properties.ContainsKey(key))
        {
            this.properties[key] = value;
            return;
        }
        this.properties.Add(key, value);
    }

    public void AddChild(EventRecord child)
    {
        if (child == null)
        {
            return;
        }
        if (this.properties != null)
        {
            return;
        }
        if (this.children == null)
        {
            this.children = new List<EventRecord>();
        }
        this.children.Add(child);
    }

    public void Register()
    {
        // The flag makes a second call a no-op, so one record never creates two reporters.
        if (!this.registered)
        {
            this.registered = true;
            StatsReporter reporter = new StatsReporter(this);
            StatsReporter.Instance = reporter;
            StatsReporter.Scheduler.Enqueue(reporter);
        }
    }

    public string ToJson()
    {
        // A record with properties renders as a single JSON object holding them.
        if (this.properties != null && this.properties.Count > 0)
        {
            JObject jObject = new JObject();
            foreach (KeyValuePair<string, object> current in this.properties)
            {
                jObject.Add(new JProperty(current.Key, current.Value));
            }
            return jObject.ToString();
        }
        if (this.children != null && this.children.Count > 0)
        {
            JArray jArray = new JArray();
            foreach (EventRecord current2 in this.children)
            {
                // Only one level is rendered: a child without properties, including one that holds
                // only children of its own, is skipped, so a parent whose children are all of that
                // kind yields "[]".
                if (current2.properties != null && current2.properties.Count > 0)
                {
                    JObject jObject2 = new JObject();
                    foreach (KeyValuePair<string, object> current3 in current2.properties)
                    {
                        jObject2.Add(new JProperty(current3.Key, current3.Value));
                    }
                    jArray.Add(jObject2);
                }
            }
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
            jsonSerializerSettings.DateTimeZoneHandling = DateTimeZoneHandling.Utc;
            jsonSerializerSettings.DateFormatHandling = DateFormatHandling.IsoDateFormat;
            jsonSerializerSettings.DateParseHandling = DateParseHandling.None;
            jsonSerializerSettings.Formatting = Formatting.Indented;
            return JsonConvert.SerializeObject(jArray, jsonSerializerSettings);
        }
        // With neither properties nor children the result is an empty string, not "{}" or "[]".
        return string.Empty;
    }

    public string Name
    {
        get
        {
            return this.name;
        }
    }

    public long Timestamp
    {
        get
        {
            return this.timestamp;
        }
    }

    public long UnixTime
    {
        get
        {
            return this.unixTime;
        }
    }

    public bool IsEmpty
    {
        get
        {
            // True until the first property or child is added, since nothing removes entries.
            return (this.properties == null || this.properties.Count <= 0) && (this.children == null || this.children.Count <= 0);
        }
    }

    public string Edition
    {
        get
        {
            // Null and empty both mean unset and defer to AppDefaults; Language follows the same
            // rule.
            if (!string.IsNullOrEmpty(this.edition))
            {
                return this.edition;
            }
            return AppDefaults.Instance.Edition;
        }
        set
        {
            this.edition = value;
        }
    }

    public int Build
    {
        get
        {
            // Zero or a negative value counts as unset, so a record built with build 0 reports
            // AppDefaults.Instance.Build instead.
            if (this.build > 0)
            {
                return this.build;
            }
            return AppDefaults.Instance.Build;
        }
        set
        {
            this.build = value;
        }
    }

    public string Language
    {
        get
        {
            if (!string.IsNullOrEmpty(this.language))
            {
                return this.language;
            }
            return AppDefaults.Instance.Language;
        }
        set
        {
            this.language = value;
        }
    }
}
