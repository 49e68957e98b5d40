using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Web;
using Microsoft.Win32;

/// <summary>
/// Settings and helpers for the embedded web browser of the sign-in form.
/// </summary>
internal static class BrowserHelper
{
    public const string BrowserEmulationKeyPath = "Software\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION";

    /// <summary>
    /// IE 11 document mode.
    /// </summary>
    public const int BrowserEmulationMode = 11001;

    /// <summary>
    /// Makes the browser control of this program render pages in IE 11 mode instead of IE 7, for
    /// the current user.
    /// </summary>
    public static void ApplyDefaults()
    {
        string programName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(BrowserEmulationKeyPath))
        {
            if (key != null)
            {
                key.SetValue(programName, BrowserEmulationMode, RegistryValueKind.DWord);
            }
        }
    }

    /// <summary>
    /// The name/value pairs of a query, with or without its leading '?', decoded with the
    /// encoding given.
    /// </summary>
    public static NameValueCollection ParseQueryString(string query, Encoding encoding)
    {
        return HttpUtility.ParseQueryString(query ?? string.Empty, encoding);
    }
}
