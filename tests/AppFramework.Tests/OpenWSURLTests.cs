/*
 * Runs the OpenWSURL program under mono, with its path read from this assembly's metadata. The
 * test checks that the program hands a URL to the command named in BROWSER and does nothing when
 * given no argument. A shell script stands in for the browser and records its first argument to a
 * file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;

public class OpenWSURLTests
{
    private static string ProgramPath
    {
        get
        {
            return typeof(OpenWSURLTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "OpenWSURL").Value;
        }
    }

    private static int RunProgram(string browser, params string[] args)
    {
        ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + ProgramPath + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
        info.UseShellExecute = false;
        info.EnvironmentVariables["BROWSER"] = browser;
        using (Process process = Process.Start(info))
        {
            process.WaitForExit(30000);
            return process.ExitCode;
        }
    }

    [Fact]
    public void OpensTheUrlThroughTheBrowserCommandAndIgnoresNoArgument()
    {
        string folder = Path.Combine(Path.GetTempPath(), "openwsurl-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string recorder = Path.Combine(folder, "recorder.sh");
        string received = Path.Combine(folder, "received.txt");
        // The script writes to a temporary name and then renames it, so the file appears only when
        // complete and the polling loop never reads half of it.
        File.WriteAllText(recorder, "#!/bin/sh\nprintf '%s' \"$1\" > \"" + received + ".tmp\" && mv \"" + received + ".tmp\" \"" + received + "\"\n");
        Process.Start("chmod", "+x \"" + recorder + "\"").WaitForExit();
        // The space, ampersand and non-ASCII letter check that the URL arrives as one unchanged
        // argument.
        string url = "http://127.0.0.1:8080/path?q=a b&name=Zoë";

        Assert.Equal(0, RunProgram(recorder, url));
        for (int i = 0; i < 100 && !File.Exists(received); i++)
            Thread.Sleep(100);
        Assert.Equal(url, File.ReadAllText(received, Encoding.UTF8));

        File.Delete(received);
        Assert.Equal(0, RunProgram(recorder));
        Thread.Sleep(500);
        Assert.False(File.Exists(received));
        Directory.Delete(folder, true);
    }
}
