using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using System.Xml;
using Syromex.AppFramework.Foundation;
using Syromex.AppFramework.Services;
using Syromex.AppFramework.Tasks;
using Xunit;

public class FrameworkServiceTests
{
    /// <summary>
    /// Serves as both container and connection point: FindConnectionPoint records the requested IID
    /// and returns itself, Advise stores each sink under cookies 1, 2, 3 and so on, and Unadvise
    /// counts its calls and drops the cookie, so tests can read what was advised and removed.
    /// </summary>
    private class FakeConnectionPoint : IConnectionPoint, IConnectionPointContainer
    {
        public Guid Requested;
        public readonly Dictionary<int, object> Sinks = new Dictionary<int, object>();
        public int Unadvised;
        private int next = 1;

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) { Requested = riid; ppCP = this; }
        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotSupportedException(); }
        public void GetConnectionInterface(out Guid pIID) { pIID = Requested; }
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { ppCPC = this; }
        public void Advise(object pUnkSink, out int pdwCookie) { pdwCookie = next++; Sinks.Add(pdwCookie, pUnkSink); }
        public void Unadvise(int dwCookie) { Unadvised++; Sinks.Remove(dwCookie); }
        public void EnumConnections(out IEnumConnections ppEnum) { throw new NotSupportedException(); }
    }

    /// <summary>
    /// NoInlining keeps Throw as its own stack frame, so the captured report can name Throw as
    /// errfunc and this test class as errclass.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static string Throw()
    {
        throw new InvalidOperationException("crash here");
    }

    [Fact]
    public void CrashReporterChecksFilesAndCapturesExceptions()
    {
        // A fresh folder named by a new GUID keeps files from other runs out of the checks.
        string folder = Path.Combine(Path.GetTempPath(), "crash-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string small = Path.Combine(folder, "small.log");
        File.WriteAllText(small, "log");
        string large = Path.Combine(folder, "large.bin");
        // SetLength sizes the file to 21 MiB without writing its bytes; the test expects
        // AddAdditionalFile to return 3 for it, while AddResourceFile accepts it with 0.
        using (FileStream stream = File.Create(large))
            stream.SetLength(21 * 1024 * 1024);

        CrashReporter reporter = new CrashReporter();
        // The first add of a path returns 0. Adding the same path again returns 2, and adding it
        // as a resource file once it is already listed also returns 2. A path that does not exist
        // returns 1.
        Assert.Equal(0, reporter.AddAdditionalFile(small));
        Assert.Equal(2, reporter.AddAdditionalFile(small));
        Assert.Equal(2, reporter.AddResourceFile(small));
        Assert.Equal(1, reporter.AddResourceFile(Path.Combine(folder, "missing")));
        Assert.Equal(3, reporter.AddAdditionalFile(large));
        Assert.Equal(0, reporter.AddResourceFile(large));
        // createRecord and createReport are expected to return without throwing, both before Init
        // and after it while WAF.ExceptionServices is null.
        reporter.createRecord();
        reporter.createReport(new Exception("before init"));
        CrashReporter.Init("app-1");
        reporter.createRecord();
        reporter.createReport(new Exception("no service"));
        Assert.Null(WAF.ExceptionServices);

        string report = null;
        Exception handled = null;
        // The callback runs inside the unhandled-exception handler. Adding small returns 0 here
        // rather than 2, so the captured reporter is a different instance from reporter. The
        // report XML is built by invoking the non-public BuildReportXml through reflection,
        // passing ErrorKind value 2.
        CrashReporter.ExceptionHandledCallback callback = delegate(Exception exception, CrashReporter captured)
        {
            handled = exception;
            Assert.Equal(0, captured.AddAdditionalFile(small));
            report = (string)typeof(CrashReporter).GetMethod("BuildReportXml", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(captured, new object[] { exception, Enum.ToObject(typeof(CrashReporter).GetNestedType("ErrorKind", BindingFlags.NonPublic), 2) });
        };
        CrashReporter.exceptionHandled += callback;
        try
        {
            Throw();
        }
        catch (Exception exception)
        {
            // The AppDomain handler is called directly with isTerminating false, so the exception
            // takes the unhandled path without ending the test process.
            CrashReporter.AppDomainUnhandledExceptionHandler(null, new UnhandledExceptionEventArgs(exception, false));
        }
        finally
        {
            // The event and Init are static, so the callback is detached and Init is given null
            // again even if an assert inside the callback throws.
            CrashReporter.exceptionHandled -= callback;
            CrashReporter.Init(null);
        }
        Assert.Equal("crash here", handled.Message);
        XmlDocument document = new XmlDocument();
        document.LoadXml(report);
        // The test expects errtype to read crash, errfunc and errclass to come from the throwing
        // frame, and errtext to carry the message.
        Assert.Equal("crash", document.SelectSingleNode("/exception/errtype").InnerText);
        Assert.Equal("Throw", document.SelectSingleNode("/exception/errfunc").InnerText);
        Assert.Equal(typeof(FrameworkServiceTests).FullName, document.SelectSingleNode("/exception/errclass").InnerText);
        Assert.Equal("crash here", document.SelectSingleNode("/exception/errtext").InnerText);
        // Only the length of errhash is checked, 32 characters, because its value depends on the
        // captured exception.
        Assert.Equal(32, document.SelectSingleNode("/exception/errhash").InnerText.Length);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void OwnerThreadCallsRunInlineWithoutTheLocalServer()
    {
        // Writing under HKEY_LOCAL_MACHINE needs administrative rights. The keys are deleted in
        // finally with throwOnMissingSubKey false, so a failed write does not cause a second
        // error.
        try
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(AppConstants.RegistryPathIafSuite))
                key.SetValue(WAF.ProductCodeValue, "P-1");
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(AppConstants.RegistryPathWafCX))
                key.SetValue("P-1", "sku-pro");
            // WAF.ProductCode is read from the suite key. SkuManager.Sku then looks up that
            // product code as a value name under the WafCX key, so P-1 leads to sku-pro.
            Assert.Equal("P-1", WAF.ProductCode);
            Assert.Equal("sku-pro", SkuManager.Sku);
        }
        finally
        {
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(AppConstants.RegistryPathIafSuite, false);
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(AppConstants.RegistryPathWafCX, false);
        }
        IntPtr seen = IntPtr.Zero;
        // The delegate receives handle 5 and the state object and returns the state cast back.
        // This shows InvokeForDialogResult passes both through and returns the delegate's result
        // unchanged.
        Assert.Equal(DialogResult.OK, WindowHelper.InvokeForDialogResult(delegate(IntPtr handle, object state) { seen = handle; return (DialogResult)state; }, (IntPtr)5, DialogResult.OK));
        Assert.Equal((IntPtr)5, seen);
        BoolResultTask ready = new BoolResultTask(true, null);
        // Assert.Same shows that the task the delegate returns is handed back as is, not wrapped.
        Assert.Same(ready, WindowHelper.InvokeForAsyncTask(delegate { return ready; }, IntPtr.Zero));
        Assert.Equal("x", WindowHelper.InvokeBlocking(delegate { return "x"; }, IntPtr.Zero));
    }

    [Fact]
    public void MemberEventSinkRelaysEventsAndUnadvisesOnce()
    {
        FakeConnectionPoint point = new FakeConnectionPoint();
        // The constructor asks the container for the IMemberEventHandlers connection point and
        // advises one sink, which gets cookie 1; the test then calls that sink as the server
        // would.
        MemberEventSink sink = new MemberEventSink(point);
        Assert.Equal(typeof(IMemberEventHandlers).GUID, point.Requested);
        IMemberEventHandlers handlers = (IMemberEventHandlers)point.Sinks[1];
        List<string> seen = new List<string>();
        // Handlers are attached through the IMemberEvents interface that the sink implements, and
        // each relayed call must reach the matching event in the order it was made.
        IMemberEvents events = sink;
        events.StatusChanged += delegate(object sender, AsyncTaskCompletedEventArgs e) { seen.Add("status " + e.Status); };
        events.InfoChanged += delegate { seen.Add("info"); };
        events.LicenseChanged += delegate { seen.Add("license"); };
        handlers.StatusChanged(this, new AsyncTaskCompletedEventArgs(TaskCompletedStatus.Success, 0, null, null));
        handlers.InfoChanged(this, EventArgs.Empty);
        handlers.LicenseChanged(this, EventArgs.Empty);
        Assert.Equal(new[] { "status Success", "info", "license" }, seen);
        ((IDisposable)sink).Dispose();
        // Disposing the sink unadvises its single cookie exactly once.
        Assert.Equal(1, point.Unadvised);
    }

    [Fact]
    public void ProductionEventsAreAdvisedPerHandler()
    {
        FakeConnectionPoint point = new FakeConnectionPoint();
        ProductionEventSource source = new ProductionEventSource(point);
        List<string> seen = new List<string>();
        ItemInfoHandler added = delegate { seen.Add("added"); };
        ItemInfoHandler removed = delegate { seen.Add("removed"); };
        // Each added handler is advised as its own sink, so after these two calls the fake holds
        // cookies 1 and 2.
        source.AddProductionAddedHandler(added);
        source.AddProductionRemovedHandler(removed);
        Assert.Equal(typeof(IProductionEventSink).GUID, point.Requested);
        ProductionProvider args = new ProductionProvider(null);
        // Every sink gets both calls, yet each kind is recorded only once, so each sink relays
        // only the event its handler was added for.
        foreach (IProductionEventSink sink in point.Sinks.Values)
        {
            sink.ProductionAdded(this, args);
            sink.ProductionRemoved(this, args);
        }
        Assert.Equal(new[] { "added", "removed" }, seen);
        // Removing the same handler twice unadvises only once; the second removal finds nothing to
        // remove.
        source.RemoveProductionAddedHandler(added);
        source.RemoveProductionAddedHandler(added);
        Assert.Equal(1, point.Unadvised);
        // Dispose unadvises what is left, which empties the fake's sink table.
        source.Dispose();
        Assert.Empty(point.Sinks);

        // ComEventInterface on IProductionEvents names ProductionEventSource as the provider, the
        // class that interop uses to implement the interface's events on a COM source.
        ComEventInterfaceAttribute provider = (ComEventInterfaceAttribute)typeof(IProductionEvents).GetCustomAttributes(typeof(ComEventInterfaceAttribute), false)[0];
        Assert.Equal(typeof(ProductionEventSource), provider.EventProvider);
    }

    [Fact]
    public void CoClassesAreComImportsOfTheFrameworkServer()
    {
        // Each contract interface carries CoClass, and the coclass must be a ComImport type so
        // that new on the interface creates the COM object.
        foreach (Type contract in new[] { typeof(IPreferenceStore), typeof(IDataSession), typeof(IRegistrySync), typeof(ISessionHost), typeof(IMessageDialogs), typeof(IProductionTaskStarter) })
        {
            Type coClass = ((CoClassAttribute)contract.GetCustomAttributes(typeof(CoClassAttribute), false)[0]).CoClass;
            Assert.True(coClass.IsImport);
        }
        // The GUID, the vtable slot of ReadChunk and the struct size pin the interop layout.
        // Changing member order or field types would shift them and break calls into the COM
        // object.
        Assert.Equal(new Guid("BFEAAC7D-3760-4535-8FFF-73EF15309817"), typeof(IPreferenceStore).GUID);
        Assert.Equal(9, Marshal.GetComSlotForMethodInfo(typeof(IEntryReader).GetMethod("ReadChunk")));
        // The expected size follows IntPtr.Size: 20 bytes in a 32-bit process and 40 in a 64-bit
        // one. Pointer-sized fields and their padding are therefore part of the checked layout.
        Assert.Equal(IntPtr.Size == 8 ? 40 : 20, Marshal.SizeOf(typeof(SecurityDescriptor)));
    }
}
