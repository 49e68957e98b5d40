/*
 * Tests the member token store, the member session singleton and the member and license info
 * wrappers. Every token file lives under a temporary config folder that the constructor points
 * XDG_CONFIG_HOME at. A MemberTokenStore created without arguments picks up what an earlier
 * SaveToken wrote, so saving, clearing and reloading in sequence is how persistence is checked.
 * Time checks move the framework's DateClock and the process TZ, and a finally block restores TZ.
 * One test also writes a browser-emulation value under the current user's registry, then removes
 * it and any keys that writing created.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Syromex.AppFramework.Foundation;
using Syromex.AppFramework.Services;
using Syromex.AppFramework.Tasks;
using Xunit;

// The token file, the framework's clock and the machine's time zone are shared by the process.
[CollectionDefinition("clock and token file", DisableParallelization = true)]
public class ClockAndTokenFileCollection { }

[Collection("clock and token file")]
public class MemberTests : IDisposable
{
    private readonly string appData = Path.Combine(Path.GetTempPath(), "appdata-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Captured at construction so Dispose can put the variable back; a null value there removes
    /// the variable again.
    /// </summary>
    private readonly string appDataBefore = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

    // The token file goes to a folder of the test's own, in place of the user's application data.
    public MemberTests()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appDataBefore);
        if (Directory.Exists(appData))
            Directory.Delete(appData, true);
    }

    /// <summary>
    /// Profile data goes through the real MemberTokenStore base, while the session members return
    /// null or ignore handlers; StartFileDownload throws whatever DownloadError holds, which forces
    /// the avatar error path.
    /// </summary>
    internal class FakeSession : MemberTokenStore, IMemberSession
    {
        public Exception DownloadError;
        public IDeviceCollection Devices { get { return null; } }
        public IAsyncTask StartSync(object state) { return null; }
        public IAsyncTask StartUpload(IStream stream, string name, object state) { return null; }
        public IAsyncTask StartLink(string source, string target, object state) { return null; }
        public IAsyncTask StartDownload(IStream stream, string name, object state) { return null; }
        public IDownloadFileTask StartFileDownload(object state) { throw DownloadError; }
        public IAsyncTask Start(object state) { return null; }
        public event AsyncTaskCompletedEventHandler StatusChanged { add { } remove { } }
        public event EventHandler InfoChanged { add { } remove { } }
        public event EventHandler LicenseChanged { add { } remove { } }
    }

    private class FakeFunction : IFunctionInfo
    {
        public string Id { get { return "f1"; } }
        public string Name { get { return "Editor"; } }
        public string Description { get { return "Edits"; } }
        public string PictureUrl { get { return "http://127.0.0.1/p.png"; } }
    }

    private class FakeLicense : ILicenseInfo
    {
        public IFunctionInfo Holder() { return new FakeFunction(); }
        public string Key() { return "k"; }
        public LicenseType Kind() { return LicenseType.None; }
        public DateTime Expiry() { return new DateTime(2030, 1, 1); }
        public int SeatCount() { return 1; }
        public int UsedSeats() { return 2; }
        public int MaxSeats() { return 3; }
        public int GracePeriodDays() { return 4; }
        public bool IsTrial() { return true; }
        public string[] Features() { return new string[0]; }
        public AuthorizationStatus CheckStatus(string feature) { return AuthorizationStatus.None; }
        public IAsyncTask BeginVerify(string code, object state) { return null; }
        public string Email() { return ""; }
        public void Email(string value) { }
        public bool IsActive() { return false; }
        public bool IsValid() { return false; }
    }

    /// <summary>
    /// The expires argument is either a relative count, where 3600 stays valid and -10 is already
    /// expired, or an absolute UTC timestamp, as the time-zone loop passes it.
    /// </summary>
    private static JObject LoginReply(string expires)
    {
        return new JObject(new JProperty("access_token", "at"), new JProperty("access_token_expires", expires),
            new JProperty("refresh_token", "rt"), new JProperty("refresh_token_expires", "86400"),
            new JProperty("member_id", "m-1"), new JProperty("is_blacklist", false), new JProperty("is_tuser", 1));
    }

    /// <summary>
    /// ClearCachedData drops the cached local zone so later conversions use the new TZ, and
    /// DateClock.Start runs only after that, restarting the framework clock from the current time.
    /// </summary>
    private static void UseTimeZone(string zone)
    {
        Environment.SetEnvironmentVariable("TZ", zone);
        TimeZoneInfo.ClearCachedData();
        DateClock.Start();
    }

    [Fact]
    public void TokenStoreSavesLoadsClearsAndExpires()
    {
        string path = PathHelper.GetTokenStorePath();
        string zoneBefore = Environment.GetEnvironmentVariable("TZ");
        try
        {
            // SetBaseTime alone starts the clock on a fixed date; Start then switches it back to
            // real time, which the five-second tolerance checks.
            DateClock.SetBaseTime(new DateTime(2020, 5, 1, 12, 0, 0));
            Assert.True(DateClock.IsClockRunning());
            Assert.Equal(new DateTime(2020, 5, 1), DateClock.Today());
            DateClock.Start();
            Assert.True(Math.Abs((DateClock.CurrentTime() - DateTime.Now).TotalSeconds) < 5);

            MemberTokenStore store = new MemberTokenStore();
            store.ReadFromJson(LoginReply("3600"), DateTime.Now);
            store.SetUserName("zoe");
            store.SetEmail("zoe@example.org");
            ((IDocumentInfo)store).Owner("Zoë");
            store.SaveToken();
            string saved = File.ReadAllText(path);
            // Checking the first raw byte rather than the text proves the file is XML with no
            // byte-order mark in front, which ReadAllText would silently drop.
            Assert.Equal((byte)'<', File.ReadAllBytes(path)[0]);

            // There is no load call: the constructor reads the token file written just above.
            MemberTokenStore loaded = new MemberTokenStore();
            Assert.True(loaded.IsTokenValid());
            loaded.SetSignedOut(true);
            Assert.False(loaded.IsTokenValid());
            loaded.SetSignedOut(false);
            // The IDocumentInfo view exposes stored fields under other names: Path is the member
            // id, Label the email, and Comment returns what Owner set.
            IDocumentInfo view = loaded;
            Assert.Equal("m-1", view.Path());
            Assert.Equal("zoe", view.GetUserName());
            Assert.Equal("zoe@example.org", view.Label());
            Assert.Equal("Zoë", view.Comment());
            Assert.Equal("http://forum.example/forum/", view.Author());
            Assert.True(view.IsReadOnly());
            loaded.SaveToken();
            // The file text must come out identical, so every field, including the non-ASCII one,
            // survives a load and save round trip.
            Assert.Equal(saved, File.ReadAllText(path));

            loaded.ClearToken();
            Assert.False(new MemberTokenStore().IsTokenValid());
            Assert.Equal("", ((IDocumentInfo)new MemberTokenStore()).Path());

            MemberTokenStore expired = new MemberTokenStore();
            expired.ReadFromJson(LoginReply("-10"), DateTime.Now);
            Assert.False(expired.IsTokenValid());
            // A file holding only an unparseable Blacklist value must load without throwing and
            // give no valid token.
            File.WriteAllText(path, "<TokenStore><Blacklist>maybe</Blacklist></TokenStore>");
            Assert.False(new MemberTokenStore().IsTokenValid());

            // One zone ahead of UTC and one behind. In Tokyo, nine hours ahead, a stamp one hour
            // after now in UTC would, if read as local time, lie eight hours in the past, so
            // mishandling the Z suffix flips the result in one zone or the other.
            foreach (string zone in new[] { "Asia/Tokyo", "America/New_York" })
            {
                UseTimeZone(zone);
                MemberTokenStore dated = new MemberTokenStore();
                // JObject.Parse turns the ISO string into a Json.NET date token by default, so
                // ReadFromJson must accept a date token as well as a string.
                dated.ReadFromJson(JObject.Parse(LoginReply(DateTime.UtcNow.AddHours(1).ToString("yyyy-MM-ddTHH:mm:ssZ")).ToString()), DateTime.Now);
                Assert.True(dated.IsTokenValid());
                dated.SaveToken();
                Assert.True(new MemberTokenStore().IsTokenValid());
                dated.ReadFromJson(JObject.Parse(LoginReply(DateTime.UtcNow.AddHours(-1).ToString("yyyy-MM-ddTHH:mm:ssZ")).ToString()), DateTime.Now);
                Assert.False(dated.IsTokenValid());
            }
        }
        finally
        {
            UseTimeZone(zoneBefore);
        }
    }

    [Fact]
    public void SignInResultFeedsTheMemberSession()
    {
        try
        {
            MemberSession.Reset();
            MemberSession session = MemberSession.Current();
            Assert.Same(session, MemberSession.Current());
            // The login reply, a function entry and a profile go in through the numbered methods;
            // the checks below only read them back through a new instance.
            session.method_11(LoginReply("3600"), DateTime.Now);
            session.method_17().method_0(new JObject(new JProperty("f1", 1)));
            session.method_18(new JObject(new JProperty("uid", "u-9"), new JProperty("nick_name", "Z"), new JProperty("email", "z@example.org"),
                new JProperty("first_name", "Zo"), new JProperty("last_name", "E"), new JProperty("created_date", "2020-02-03T04:05:06Z")));
            MemberSession.Reset();
            MemberSession reloaded = MemberSession.Current();
            Assert.NotSame(session, reloaded);
            Assert.True(reloaded.IsTokenValid());
            Assert.Equal("u-9", reloaded.GetMemberUid());
            Assert.Equal("Z", ((IDocumentInfo)reloaded).Description());
            // Converting to UTC makes the comparison hold in any local zone.
            Assert.Equal(new DateTime(2020, 2, 3, 4, 5, 6, DateTimeKind.Utc), ((IDocumentInfo)reloaded).CreatedAt().ToUniversalTime());
        }
        finally
        {
            MemberSession.Reset();
        }

        // The keys that ApplyDefaults creates are removed again, from the topmost one it created.
        string created = null;
        // Walks from the full key path up through its parents, dropping one backslash segment each
        // time, and keeps the shortest path that does not yet exist; this must run before
        // ApplyDefaults. For A\B\C where only A exists, created ends as A\B, so deleting that tree
        // removes both new keys. Once no backslash is left, Math.Max turns -1 into 0 and the empty
        // path ends the loop.
        for (string path = BrowserHelper.BrowserEmulationKeyPath; path.Length > 0; path = path.Substring(0, Math.Max(0, path.LastIndexOf('\\'))))
            using (RegistryKey existing = Registry.CurrentUser.OpenSubKey(path))
                if (existing == null)
                    created = path;
        BrowserHelper.ApplyDefaults();
        string program = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(BrowserHelper.BrowserEmulationKeyPath, true))
        {
            Assert.Equal(BrowserHelper.BrowserEmulationMode, key.GetValue(program));
            key.DeleteValue(program);
        }
        // A key that already existed stays; only the value written by ApplyDefaults was removed
        // from it.
        if (created != null)
            Registry.CurrentUser.DeleteSubKeyTree(created);
    }

    [Fact]
    public void MemberAndLicenseInfoAreBuiltFromTheirSources()
    {
        FakeSession session = new FakeSession();
        // Here Comment feeds NickName, Owner feeds FirstName and Location feeds LastName.
        session.SetUserName("zoe");
        ((IDocumentInfo)session).Comment("nick");
        ((IDocumentInfo)session).Owner("first");
        ((IDocumentInfo)session).Location("last");
        session.SetAvatarUrl("http://127.0.0.1/a.png");
        session.DownloadError = new IOException("no avatar");
        // The listener is removed right after the call, before any assertion can fail and leave it
        // attached to the global Trace listeners.
        StringWriter log = new StringWriter();
        TextWriterTraceListener listener = new TextWriterTraceListener(log);
        Trace.Listeners.Add(listener);
        WAFMemberInfo member = new WAFMemberInfo(session, new CrashReporter());
        // With the download forced to throw, GetAvatarFile returns null and writes the exception
        // to Trace instead of letting it escape.
        Assert.Null(member.GetAvatarFile(null));
        Trace.Listeners.Remove(listener);
        Assert.Contains("GetAvatarFile Error: ", log.ToString());
        Assert.Contains("no avatar", log.ToString());
        Assert.Equal("zoe", member.UserName);
        Assert.Equal("nick", member.NickName);
        Assert.Equal("first", member.FirstName);
        Assert.Equal("last", member.LastName);
        Assert.Equal("http://127.0.0.1/a.png", member.AvatarUrl);

        WAFLicenseInfo license = new WAFLicenseInfo(new FakeLicense());
        Assert.Equal("Editor", license.Name);
        Assert.Equal("http://127.0.0.1/p.png", license.PictureUrl);
        Assert.Equal(new DateTime(2030, 1, 1), license.ExpireDate);
        // FakeLicense returns the distinct values 1 to 4 from SeatCount, UsedSeats, MaxSeats and
        // GracePeriodDays, so these four properties must equal those in that order, and any mix-up
        // shows in one failure.
        Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { license.RemainingDays, license.UsableNumber, license.UsedNumber, license.RemainingNumber });
    }
}
