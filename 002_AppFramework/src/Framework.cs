/*
 * Builds HTTP Range headers and picks the process-wide default web proxy, either from stored
 * settings or from the logged-on user's registry settings. It also provides a lazily signalled
 * IAsyncResult base, a wait handle over a raw process handle, and an environment-block builder for
 * process creation. A reader-writer-locked dictionary cache and JSON properties that carry file or
 * stream content are defined here too. The JSON and XML serializers read and write files in one of
 * three layouts: plain text, a marker followed by Base64, or a marker followed by TextCipher
 * output. The reader tells these apart by the first four characters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using System.Xml;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Static helpers for HTTP requests; the range methods validate their arguments and then delegate
/// to TryAddRange, which writes the header.
/// </summary>
public static class HttpHelper
{
    // Fields
    public const string MsieUserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 5.1; Trident/4.0;)";
    public const string FormUrlEncodedContentType = "application/x-www-form-urlencoded";

    /// <summary>
    /// Characters that may not appear in a range unit; space, tab, CR and LF are included, so a
    /// valid token uses only '!' through '~'.
    /// </summary>
    internal static readonly char[] TokenSeparators = new char[] { '(', ')', '<', '>', '@', ',', ';', ':', '\\', '"', '\'', '/', '[', ']', '?', '=', '{', '}', ' ', '\t', '\r', '\n' };

    // Methods
    public static void SetByteRange(HttpWebRequest request, long from, long to)
    {
        // For example, from 0 and to 99 yield "bytes=0-99" on a request that has no Range header
        // yet.
        SetRange(request, "bytes", from, to);
    }

    public static void SetByteRangeFrom(HttpWebRequest request, long range)
    {
        SetRangeFrom(request, "bytes", range);
    }

    /// <summary>
    /// Open-ended or suffix range: a non-negative value yields "unit=N-", and a negative value
    /// yields "unit=-N".
    /// </summary>
    public static void SetRangeFrom(HttpWebRequest request, string rangeSpecifier, long range)
    {
        if (rangeSpecifier == null)
        {
            throw new ArgumentNullException("rangeSpecifier");
        }
        if (!IsValidHttpToken(rangeSpecifier))
        {
            throw new ArgumentException("The supplied string is not a valid HTTP token.", "rangeSpecifier");
        }
        // Tracing range 500 gives to "" and the text "bytes=500-"; tracing range -500 gives to
        // null, so no dash is added, and the text is "bytes=-500" because the sign comes from
        // ToString.
        if (!TryAddRange(request, rangeSpecifier, range.ToString(NumberFormatInfo.InvariantInfo), (range >= 0L) ? "" : null))
        {
            throw new InvalidOperationException("A different range specifier has already been added to this request.");
        }
    }

    /// <summary>
    /// Returns false without changing the request when an existing Range header uses a different
    /// unit; otherwise appends the range and returns true.
    /// </summary>
    public static bool TryAddRange(HttpWebRequest request, string rangeSpecifier, string from, string to)
    {
        string range = request.Headers["Range"];
        if (range != null && range.Length != 0)
        {
            // The unit of the existing header is the text before its first '=', compared
            // case-insensitively, so "Bytes" matches "bytes".
            if (string.Compare(range.Substring(0, range.IndexOf('=')), rangeSpecifier, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }
            // Same unit: the new range is added after the existing value.
            range = string.Empty;
        }
        else
        {
            // A fresh header starts with the unit and '=', for example "bytes=".
            range = rangeSpecifier + "=";
        }
        range += from;
        if (to != null)
        {
            // When to is an empty string the result ends in a bare dash, for example "500-".
            range = range + "-" + to;
        }
        // Range is a restricted header, so it is added through the collection's internal
        // SetAddVerified, as HttpWebRequest.AddRange does; added to a same-unit header, the value
        // follows the existing one after a comma.
        typeof(WebHeaderCollection).GetMethod("SetAddVerified", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(request.Headers, new object[] { "Range", range });
        return true;
    }

    /// <summary>
    /// Closed range with both ends inclusive; both ends must be non-negative and from may not
    /// exceed to, so from 5 and to 5 is allowed.
    /// </summary>
    public static void SetRange(HttpWebRequest request, string rangeSpecifier, long from, long to)
    {
        if (rangeSpecifier == null)
        {
            throw new ArgumentNullException("rangeSpecifier");
        }
        if (from < 0L || to < 0L)
        {
            throw new ArgumentOutOfRangeException("from, to", "The From or To parameter cannot be less than 0.");
        }
        if (from > to)
        {
            throw new ArgumentOutOfRangeException("from", "The From parameter cannot be less than To.");
        }
        if (!IsValidHttpToken(rangeSpecifier))
        {
            throw new ArgumentException("The supplied string is not a valid HTTP token.", "rangeSpecifier");
        }
        if (!TryAddRange(request, rangeSpecifier, from.ToString(NumberFormatInfo.InvariantInfo), to.ToString(NumberFormatInfo.InvariantInfo)))
        {
            throw new InvalidOperationException("A different range specifier has already been added to this request.");
        }
    }

    /// <summary>
    /// Swaps the request's private header collection for a HostHeaderCollection holding copies of
    /// the current headers, so the Host value is replaced with clusterUrl each time the collection
    /// is turned into text.
    /// </summary>
    public static void ReplaceRequestHeaders(HttpWebRequest request, string clusterUrl)
    {
        FieldInfo headersField = request.GetType().GetField("_HttpRequestHeaders", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField);
        HostHeaderCollection headers = new HostHeaderCollection(clusterUrl);
        // Each current header is copied by name, so values set before this call are kept; headers
        // set later go into the new collection.
        foreach (string key in request.Headers.AllKeys)
        {
            ((NameValueCollection) headers)[key] = request.Headers[key];
        }
        headersField.SetValue(request, headers);
    }

    /// <summary>
    /// An empty string is rejected, as is any string that contains a separator or a character
    /// outside the printable ASCII range.
    /// </summary>
    internal static bool IsValidHttpToken(string token)
    {
        return token.Length > 0 && token.IndexOfAny(TokenSeparators) == -1 && !HasNonPrintableChars(token);
    }

    internal static bool HasNonPrintableChars(string value)
    {
        for (int index = 0; index < value.Length; index++)
        {
            // Printable here means from space (0x20) to '~' (0x7E); tab, any control character and
            // any non-ASCII character count as non-printable.
            if (value[index] < ' ' || value[index] > '~')
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reads the Internet Settings of the session user while impersonating that user and, when a
    /// proxy is enabled there, makes it WebRequest.DefaultWebProxy.
    /// </summary>
    public static void ApplyRegistryProxy()
    {
        int sessionId;
        IntPtr token;
        ProcessNative.QuerySessionUserToken(0, out sessionId, out token);
        // No user token means there is nobody to impersonate, so the current default proxy is left
        // as it is.
        if (token == IntPtr.Zero)
        {
            return;
        }
        // Impersonation comes before opening the current-user hive so that the hive opened is the
        // session user's and not the service account's.
        NativeMethods.ImpersonateLoggedOnUser(token);
        try
        {
            string keyPath = "Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings";
            IntPtr hive = RegistryHelper.OpenCurrentUserHandle(HiveKind.CurrentUser);
            int proxyEnable = 0;
            string proxyServer = string.Empty;
            using (RegistryKey baseKey = RegistryHelper.CreateRegistryKeyFromHandle(hive, false, true))
            {
                using (RegistryKey settingsKey = baseKey.OpenSubKey(keyPath, false))
                {
                    if (settingsKey != null)
                    {
                        IRegistryKey reader = new RegistryValueReader(settingsKey);
                        // Values are read through imethod_2 and imethod_3 with defaults of 0 and
                        // an empty string, so missing values leave the proxy disabled.
                        proxyEnable = Convert.ToInt32(reader.imethod_2("ProxyEnable", 0));
                        proxyServer = Convert.ToString(reader.imethod_3("ProxyServer", string.Empty));
                    }
                }
            }
            if (proxyEnable == 1 && !ProxyServerChecker.IsBlank(proxyServer))
            {
                WebProxy proxy = null;
                string[] entries = proxyServer.Split(new char[] { ';' });
                // A value with several ';'-separated entries is per-protocol; for example
                // "http=p1:8080;https=p1:8443" yields WebProxy("p1:8080"), and a list that has no
                // "http=" entry changes nothing.
                if (entries.Length > 1)
                {
                    foreach (string entry in entries)
                    {
                        if (entry.StartsWith("http=", StringComparison.InvariantCultureIgnoreCase))
                        {
                            proxy = new WebProxy(entry.Split(new char[] { '=' })[1]);
                            break;
                        }
                    }
                }
                else
                {
                    // A single entry is taken as the proxy address for all protocols.
                    proxy = new WebProxy(proxyServer);
                }
                if (proxy != null)
                {
                    WebRequest.DefaultWebProxy = proxy;
                }
            }
        }
        catch (Exception exception)
        {
            Logger.Write("InitDefaultProxy2 Exception:" + exception.ToString(), LogLevel.Error);
        }
        finally
        {
            // Runs on success and on failure, so the thread never stays impersonated and the token
            // handle is closed.
            NativeMethods.RevertToSelf();
            NativeMethods.CloseHandle(token);
        }
    }

    /// <summary>
    /// Clears the default proxy and then applies the configured mode: 1 means explicit host and
    /// port, 2 means the session user's registry settings, and any other value leaves no default
    /// proxy.
    /// </summary>
    public static void InitializeDefaultProxy()
    {
        // Cleared first so that a failure or an unknown mode does not leave an earlier proxy in
        // place.
        WebRequest.DefaultWebProxy = null;
        WebProxy proxy = null;
        if (ProxySettingsProvider.GetInstance().Mode == 1)
        {
            try
            {
                string host = ProxySettingsProvider.GetInstance().Host;
                int port = ProxySettingsProvider.GetInstance().Port;
                string userName = ProxySettingsProvider.GetInstance().UserName;
                string password = ProxySettingsProvider.GetInstance().Password;
                string domain = ProxySettingsProvider.GetInstance().Domain;
                string address = String.Format("{0}:{1}", host, port);
                proxy = new WebProxy(address);
                // Credentials need a user name and a password; a domain is added only when it is
                // also set, and with no user name or no password the proxy gets no credentials.
                if (!String.IsNullOrEmpty(userName) && !String.IsNullOrEmpty(password) && !String.IsNullOrEmpty(domain))
                {
                    proxy.Credentials = new NetworkCredential(userName, password, domain);
                }
                else if (!String.IsNullOrEmpty(userName) && !String.IsNullOrEmpty(password) && String.IsNullOrEmpty(domain))
                {
                    proxy.Credentials = new NetworkCredential(userName, password);
                }
                WebRequest.DefaultWebProxy = proxy;
                WebRequest.DefaultWebProxy.Credentials = proxy.Credentials;
            }
            catch (Exception exception)
            {
                Logger.Write("InitDefaultProxy Exception:" + exception.ToString(), LogLevel.Error);
            }
        }
        else if (ProxySettingsProvider.GetInstance().Mode == 2)
        {
            // Mode 2 blocks until an active session exists, because the registry path needs a
            // logged-on user's token.
            WaitForSession();
            ApplyRegistryProxy();
        }
    }

    public static void WaitForSession()
    {
        // Polls every 100 ms and does not time out, so the caller waits for as long as no session
        // is active.
        while (ProcessNative.GetActiveSessionId() <= 0)
        {
            Thread.Sleep(100);
        }
    }
}

/// <summary>
/// Header collection that always writes the stored cluster URL as the Host header when it is
/// serialized, and that records whether this has happened.
/// </summary>
public class HostHeaderCollection : WebHeaderCollection
{
    // Fields
    private bool headerApplied;
    private string clusterUrl;

    // Constructors
    public HostHeaderCollection(string clusterUrl)
        : base()
    {
        this.SetClusterUrl(clusterUrl);
    }

    // Methods
    public bool GetHeaderApplied()
    {
        return this.headerApplied;
    }

    private void SetHeaderApplied(bool value)
    {
        this.headerApplied = value;
    }

    public string GetClusterUrl()
    {
        return this.clusterUrl;
    }

    private void SetClusterUrl(string value)
    {
        this.clusterUrl = value;
    }

    /// <summary>
    /// Host is overwritten just before the headers are rendered, so any Host value copied in or set
    /// earlier is replaced; headerApplied becomes true after the first call.
    /// </summary>
    public override string ToString()
    {
        ((NameValueCollection) this)["Host"] = this.GetClusterUrl();
        string text = base.ToString();
        this.SetHeaderApplied(true);
        return text;
    }
}

/// <summary>
/// IAsyncResult base whose wait handle is created only when requested; subclasses set isCompleted,
/// completedSynchronously and asyncState.
/// </summary>
public class AsyncResultBase : IAsyncResult, IDisposable
{
    // Fields
    internal ManualResetEvent completionEvent;
    internal bool isCompleted;
    protected bool completedSynchronously;
    protected object asyncState;
    internal object syncRoot = new object();

    // Constructors
    public AsyncResultBase()
        : base()
    {
    }

    /// <summary>
    /// The finalizer passes false, so only an explicit Dispose closes the event.
    /// </summary>
    ~AsyncResultBase()
    {
        this.DisposeManagedResources(false);
    }

    // Methods
    void IDisposable.Dispose()
    {
        this.DisposeManagedResources(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The event is detached before it is closed, so a later GetCompletionEvent call builds a new
    /// handle instead of returning a closed one.
    /// </summary>
    protected virtual void DisposeManagedResources(bool disposing)
    {
        if (disposing)
        {
            ManualResetEvent waitEvent = this.completionEvent;
            if (waitEvent != null)
            {
                this.completionEvent = null;
                waitEvent.Close();
            }
        }
    }

    WaitHandle IAsyncResult.AsyncWaitHandle
    {
        get
        {
            return this.GetCompletionEvent();
        }
    }

    /// <summary>
    /// Double-checked creation under syncRoot makes concurrent callers share one event.
    /// </summary>
    public EventWaitHandle GetCompletionEvent()
    {
        if (this.completionEvent == null)
        {
            lock (this.syncRoot)
            {
                if (this.completionEvent == null)
                {
                    this.completionEvent = new ManualResetEvent(false);
                    // If completion happened before anyone asked for the handle, the new event is
                    // set at once, so waiters do not block.
                    if (this.isCompleted)
                    {
                        this.completionEvent.Set();
                    }
                }
            }
        }
        return this.completionEvent;
    }

    bool IAsyncResult.CompletedSynchronously
    {
        get
        {
            // Through the interface, synchronous completion is reported only once the operation
            // has finished; GetCompletedSynchronously returns the raw flag.
            return this.isCompleted && this.completedSynchronously;
        }
    }

    public bool GetCompletedSynchronously()
    {
        return this.completedSynchronously;
    }

    bool IAsyncResult.IsCompleted
    {
        get
        {
            return this.isCompleted;
        }
    }

    object IAsyncResult.AsyncState
    {
        get
        {
            return this.asyncState;
        }
    }

    public object GetAsyncState()
    {
        return this.asyncState;
    }

    public object GetSyncRoot()
    {
        return this.syncRoot;
    }
}

/// <summary>
/// WaitHandle over a raw process handle that is signalled when the process exits, with wrappers for
/// input-idle waits, termination and the exit code.
/// </summary>
public class ProcessWaitHandle : WaitHandle
{
    // Constructors
    public ProcessWaitHandle(IntPtr processHandle, bool ownsHandle)
        : base()
    {
        // ownsHandle decides whether disposing this wait handle also closes the process handle.
        base.SafeWaitHandle = new SafeWaitHandle(processHandle, ownsHandle);
    }

    // Methods
    public bool WaitForExit()
    {
        return base.WaitOne();
    }

    public bool WaitForExit(int milliseconds)
    {
        return base.WaitOne(milliseconds, false);
    }

    public bool WaitForInputIdle()
    {
        return this.WaitForInputIdleTimeout(-1);
    }

    /// <summary>
    /// Returns true if the process reaches input idle and false on timeout; a -1 timeout, as used
    /// by WaitForInputIdle, waits without limit.
    /// </summary>
    public bool WaitForInputIdleTimeout(int milliseconds)
    {
        bool idle = false;
        // A short pause before the first call gives a newly started process time to begin.
        Thread.Sleep(1);
        // At most ten attempts are made, so a process that keeps returning the retryable error
        // yields false after about one second of 100 ms pauses.
        for (int attempt = 0; attempt < 10; attempt++)
        {
            bool retry = false;
            int result = NativeMethods.WaitForInputIdle(base.SafeWaitHandle.DangerousGetHandle(), milliseconds);
            switch (result)
            {
                // Result 258 ends the loop with false, and 0 ends it with true.
                case 258:
                    idle = false;
                    break;
                case 0:
                    idle = true;
                    break;
                default:
                    // Only last error 1471 is retried; any other failure throws a Win32Exception
                    // built from the last error.
                    if (Marshal.GetLastWin32Error() != 1471)
                    {
                        throw new Win32Exception();
                    }
                    Thread.Sleep(100);
                    retry = true;
                    break;
            }
            if (!retry)
            {
                break;
            }
        }
        return idle;
    }

    public void Kill()
    {
        // The process is ended with exit code -1; a failure throws a Win32Exception built from the
        // last error.
        if (!NativeMethods.TerminateProcess(base.SafeWaitHandle.DangerousGetHandle(), -1))
        {
            throw new Win32Exception();
        }
    }

    public int GetExitCode()
    {
        // Waits without a time limit, so the code read next is the final exit code and not a
        // still-running value.
        if (!this.WaitForExit(-1))
        {
            throw new InvalidOperationException("Still run");
        }
        int exitCode;
        NativeMethods.GetExitCodeProcess(base.SafeWaitHandle.DangerousGetHandle(), out exitCode);
        return exitCode;
    }
}

/// <summary>
/// Builds the environment block passed to native process creation from a dictionary of variables.
/// </summary>
internal static class EnvironmentBlockBuilder
{
    // Methods
    public static string BuildBlockFromStartInfo(ProcessStartInfo startInfo)
    {
        return BuildEnvironmentString(startInfo.EnvironmentVariables);
    }

    /// <summary>
    /// Keys are sorted case-insensitively with their values kept alongside; for example {b:2, A:1}
    /// gives "A=1\0b=2\0\0", and an empty dictionary gives an empty string with no terminator.
    /// </summary>
    public static string BuildEnvironmentString(StringDictionary variables)
    {
        StringBuilder builder = new StringBuilder();
        if (variables.Count > 0)
        {
            string[] keys = new string[variables.Count];
            variables.Keys.CopyTo(keys, 0);
            string[] values = new string[variables.Count];
            variables.Values.CopyTo(values, 0);
            // The two-array overload of Array.Sort moves each value together with its key, so the
            // pairs stay matched.
            Array.Sort(keys, values, OrdinalIgnoreCaseComparer.Instance);
            for (int index = 0; index < variables.Count; index++)
            {
                builder.Append(keys[index]);
                builder.Append('=');
                builder.Append(values[index]);
                builder.Append('\0');
            }
            // A second NUL after the last pair ends the block.
            builder.Append('\0');
        }
        return builder.ToString();
    }

    public static byte[] BuildEnvironmentBytes(StringDictionary variables, bool unicode)
    {
        return EncodeEnvironmentBlock(BuildEnvironmentString(variables), unicode);
    }

    /// <summary>
    /// Unicode gives UTF-16 with two bytes per character; otherwise the system default code page is
    /// used.
    /// </summary>
    public static byte[] EncodeEnvironmentBlock(string block, bool unicode)
    {
        byte[] bytes;
        if (unicode)
        {
            bytes = Encoding.Unicode.GetBytes(block);
        }
        else
        {
            bytes = Encoding.Default.GetBytes(block);
        }
        // Blocks longer than 65535 bytes are rejected.
        if (bytes.Length > 0xffff)
        {
            throw new InvalidOperationException("EnvironmentBlock Too Long");
        }
        return bytes;
    }

    // Nested Types
    internal class OrdinalIgnoreCaseComparer : IComparer
    {
        // Fields
        internal static readonly OrdinalIgnoreCaseComparer Instance = new OrdinalIgnoreCaseComparer();

        // Methods
        int IComparer.Compare(object x, object y)
        {
            string left = x as string;
            string right = y as string;
            if (left != null && right != null)
            {
                // Both strings are upper-cased with the invariant culture before an ordinal
                // compare, so "path" and "PATH" compare equal; non-string arguments fall back to
                // Comparer.Default.
                return string.CompareOrdinal(left.ToUpperInvariant(), right.ToUpperInvariant());
            }
            return Comparer.Default.Compare(x, y);
        }
    }
}

/// <summary>
/// Dictionary guarded by a ReaderWriterLock: many readers may run Get at once, and Add and Remove
/// are exclusive.
/// </summary>
public class ThreadSafeCache<T, U>
{
    // Fields
    private ReaderWriterLock cacheLock = new ReaderWriterLock();
    private Dictionary<T, U> items = new Dictionary<T, U>();

    // Constructors
    public ThreadSafeCache()
        : base()
    {
    }

    // Methods
    public U Get(T key)
    {
        // A timeout of int.MaxValue milliseconds makes the wait effectively unbounded.
        this.cacheLock.AcquireReaderLock(int.MaxValue);
        try
        {
            if (this.items.ContainsKey(key))
            {
                return this.items[key];
            }
            // A missing key gives default(U), so null for reference types, and this cannot be told
            // apart from a stored default.
            return default(U);
        }
        finally
        {
            this.cacheLock.ReleaseReaderLock();
        }
    }

    public void Add(T key, U value)
    {
        this.cacheLock.AcquireWriterLock(int.MaxValue);
        try
        {
            // The first value stored for a key wins; a later Add with the same key is ignored and
            // does not throw.
            if (!this.items.ContainsKey(key))
            {
                this.items.Add(key, value);
            }
        }
        finally
        {
            this.cacheLock.ReleaseWriterLock();
        }
    }

    public void Remove(T key)
    {
        this.cacheLock.AcquireWriterLock(int.MaxValue);
        try
        {
            // Removing a key that is absent does nothing.
            this.items.Remove(key);
        }
        finally
        {
            this.cacheLock.ReleaseWriterLock();
        }
    }
}

/// <summary>
/// JSON property with a public IsFlagged marker; IsEmpty is always false here and is overridden by
/// subclasses.
/// </summary>
public class FlaggedJsonProperty : JProperty
{
    // Fields
    public bool IsFlagged;

    // Constructors
    public FlaggedJsonProperty(string name, string value)
        : this(name, value, false)
    {
    }

    public FlaggedJsonProperty(string name, string value, bool isFlagged)
        : base(name, value)
    {
        this.IsFlagged = isFlagged;
    }

    // Methods
    public virtual bool IsEmpty()
    {
        return false;
    }
}

/// <summary>
/// Property whose content comes from a COM stream or a file path instead of the string value, which
/// stays null.
/// </summary>
public class FileContentJsonProperty : FlaggedJsonProperty
{
    // Fields
    public IStream ContentStream;
    public string FilePath;

    // Constructors
    public FileContentJsonProperty(string name, IStream contentStream, string filePath)
        : base(name, (string) null)
    {
        base.IsFlagged = true;
        this.ContentStream = contentStream;
        this.FilePath = filePath;
    }

    // Methods
    public bool WriteTo(CompositeAsyncTask task, Stream output)
    {
        // An attached stream takes priority over the path; the same 0x14000 value is passed to
        // both task constructors.
        if (this.ContentStream != null)
        {
            CompositeAsyncTask copyTask = new ComStreamTask(this.ContentStream, output, 0x14000);
            return task.ChainTo(copyTask);
        }
        // A path that is empty or names a missing file adds no task, and the method returns false.
        if (!String.IsNullOrEmpty(this.FilePath) && File.Exists(this.FilePath))
        {
            InputFileTask fileTask = new InputFileTask(this.FilePath, output, 0x14000, null, null);
            return task.ChainTo(fileTask);
        }
        return false;
    }

    public override bool IsEmpty()
    {
        // Empty only when neither a stream nor a path is set; a path to a missing file still
        // counts as not empty.
        return String.IsNullOrEmpty(this.FilePath) && this.ContentStream == null;
    }
}

/// <summary>
/// Reads and writes JSON files in plain, Base64 or encrypted form, telling them apart by a
/// four-character marker at the start.
/// </summary>
public static class JsonFileSerializer
{
    // Fields
    private const string KeySeed = "PLACEHOLDER_JSON_KEY_SEED";
    private const string EncryptedMarker = "SAE\u0001";
    private const string Base64Marker = "B64\u0001";
    /// <summary>
    /// Computed once when the type is initialized; the same key both encrypts and decrypts.
    /// </summary>
    private static readonly string Key = TextKeyProvider.HashString(KeySeed, Encoding.UTF8);

    // Methods
    public static JContainer DeserializeJson(string json)
    {
        // Date strings stay strings because DateParseHandling is None; a top-level value that is
        // not an object or array fails the cast to JContainer.
        return (JContainer) JsonConvert.DeserializeObject(json, new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Utc, DateFormatHandling = DateFormatHandling.IsoDateFormat, DateParseHandling = DateParseHandling.None });
    }

    /// <summary>
    /// Returns null when the stream holds fewer than four characters.
    /// </summary>
    public static JContainer ReadJson(Stream stream, Encoding encoding)
    {
        using (StreamReader reader = new StreamReader(stream, encoding))
        {
            char[] header = new char[4];
            // The marker is read as characters through the given encoding, so it is written and
            // read with the same encoding.
            if (reader.Read(header, 0, 4) == 4)
            {
                string marker = new string(header);
                string content;
                if (marker == EncryptedMarker)
                {
                    content = reader.ReadToEnd();
                    content = TextCipher.Decrypt(content, Key, encoding);
                    return DeserializeJson(content);
                }
                if (marker == Base64Marker)
                {
                    content = reader.ReadToEnd();
                    content = encoding.GetString(Convert.FromBase64String(content));
                    return DeserializeJson(content);
                }
                // Without a known marker the four characters are part of plain JSON and are put
                // back in front of the rest.
                content = marker + reader.ReadToEnd();
                return DeserializeJson(content);
            }
        }
        return null;
    }

    public static JContainer ReadJsonFile(string path, Encoding encoding)
    {
        using (Stream stream = File.OpenRead(path))
        {
            return ReadJson(stream, encoding);
        }
    }

    /// <summary>
    /// Creates missing parent directories, replaces any existing file and sets its last write time
    /// to DateClock.CurrentTime.
    /// </summary>
    public static void WriteJsonFile(JContainer container, string path, Encoding encoding, ResultCode format)
    {
        FileInfo info = new FileInfo(path);
        if (!info.Directory.Exists)
        {
            info.Directory.Create();
        }
        using (FileStream stream = info.Create())
        {
            WriteJson(container, stream, encoding, format);
        }
        // Set after the stream is closed so that the final write does not update the time again.
        info.LastWriteTime = DateClock.CurrentTime();
    }

    public static void WriteJson(JContainer container, Stream stream, Encoding encoding, ResultCode format)
    {
        using (StreamWriter writer = new StreamWriter(stream, encoding))
        {
            string json = JsonConvert.SerializeObject(container, new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Utc, DateFormatHandling = DateFormatHandling.IsoDateFormat, DateParseHandling = DateParseHandling.None, Formatting = Newtonsoft.Json.Formatting.Indented });
            // Unset writes plain JSON, Active writes the Base64 marker and the Base64 of the
            // encoded bytes, and Inactive writes the encrypted marker and the cipher text; other
            // values throw before anything is written.
            switch (format)
            {
                case ResultCode.Unset:
                    writer.Write(json);
                    break;
                case ResultCode.Active:
                    writer.Write(Base64Marker);
                    writer.Write(Convert.ToBase64String(encoding.GetBytes(json)));
                    break;
                case ResultCode.Inactive:
                    writer.Write(EncryptedMarker);
                    writer.Write(TextCipher.Encrypt(json, Key, encoding));
                    break;
                default:
                    throw new NotSupportedException("Not support Algorithm " + ((int) format).ToString());
            }
        }
    }
}

/// <summary>
/// XML counterpart of JsonFileSerializer, with the same markers and layouts.
/// </summary>
public static class XmlFileSerializer
{
    // Fields
    private const string KeySeed = "PLACEHOLDER_XML_KEY_SEED";
    private const string EncryptedMarker = "SAE\u0001";
    private const string Base64Marker = "B64\u0001";
    private static readonly string Key = TextKeyProvider.HashString(KeySeed, Encoding.UTF8);

    // Methods
    public static XmlDocument ParseXml(string xml)
    {
        XmlDocument document = new XmlDocument();
        // With no resolver, external entities and DTDs named in the document are not fetched.
        document.XmlResolver = null;
        document.LoadXml(xml);
        return document;
    }

    /// <summary>
    /// Returns null when the stream holds fewer than four characters; otherwise the marker picks
    /// decryption, Base64 decoding or plain parsing.
    /// </summary>
    public static XmlDocument ReadXml(Stream stream, Encoding encoding)
    {
        using (StreamReader reader = new StreamReader(stream, encoding))
        {
            char[] header = new char[4];
            if (reader.Read(header, 0, 4) == 4)
            {
                string marker = new string(header);
                string content;
                if (marker == EncryptedMarker)
                {
                    content = reader.ReadToEnd();
                    content = TextCipher.Decrypt(content, Key, encoding);
                    return ParseXml(content);
                }
                if (marker == Base64Marker)
                {
                    content = reader.ReadToEnd();
                    content = encoding.GetString(Convert.FromBase64String(content));
                    return ParseXml(content);
                }
                content = marker + reader.ReadToEnd();
                return ParseXml(content);
            }
        }
        return null;
    }

    public static XmlDocument ReadXmlFile(string path, Encoding encoding)
    {
        using (Stream stream = File.OpenRead(path))
        {
            return ReadXml(stream, encoding);
        }
    }

    /// <summary>
    /// Unlike the JSON writer, this leaves the file's last write time as the file system sets it.
    /// </summary>
    public static void WriteXmlFile(XmlDocument document, string path, Encoding encoding, ResultCode format)
    {
        FileInfo info = new FileInfo(path);
        if (!info.Directory.Exists)
        {
            info.Directory.Create();
        }
        using (FileStream stream = info.Create())
        {
            WriteXml(document, stream, encoding, format);
        }
    }

    public static void WriteXml(XmlDocument document, Stream stream, Encoding encoding, ResultCode format)
    {
        using (StreamWriter writer = new StreamWriter(stream, encoding))
        {
            string xml = document.OuterXml;
            switch (format)
            {
                case ResultCode.Active:
                    writer.Write(Base64Marker);
                    writer.Write(Convert.ToBase64String(encoding.GetBytes(xml)));
                    break;
                case ResultCode.Inactive:
                    // If encryption throws InvalidOperationException, the document is written as
                    // plain XML, which ReadXml still reads because it has no marker.
                    try
                    {
                        // Encrypted before anything is written, so a failure leaves plain XML only.
                        writer.Write(EncryptedMarker + TextCipher.Encrypt(xml, Key, encoding));
                    }
                    catch (InvalidOperationException)
                    {
                        writer.Write(xml);
                    }
                    break;
                case ResultCode.Unset:
                    writer.Write(xml);
                    break;
                default:
                    throw new NotSupportedException("Not support Algorithm " + ((int) format).ToString());
            }
        }
    }
}
