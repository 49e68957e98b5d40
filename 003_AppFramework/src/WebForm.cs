using System;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

internal class WebForm : Form
{
    private IContainer components;

    private WebBrowser webBrowser;

    public WebForm(string url)
    {
        InitializeComponent();
        BrowserHelper.ApplyDefaults();
        // UriKind.Absolute makes a relative or malformed string throw UriFormatException from the
        // constructor.
        webBrowser.Url = new Uri(url, UriKind.Absolute);
        webBrowser.Navigating += webBrowser_Navigating;
        webBrowser.NewWindow += webBrowser_NewWindow;
        webBrowser.DocumentTitleChanged += webBrowser_DocumentTitleChanged;
    }

    private void webBrowser_DocumentTitleChanged(object sender, EventArgs e)
    {
        // The title can change several times while a page loads, so the result is read only once
        // the document is complete.
        if (webBrowser.ReadyState == WebBrowserReadyState.Complete)
        {
            HtmlElement elementById = webBrowser.Document.GetElementById("result");
            if (elementById != null)
            {
                try
                {
                    // This evaluates the page's global result_content through eval. If the script
                    // returns null, ToString throws, and the catch below shows that message.
                    var jsonObject = JObject.Parse(webBrowser.Document.InvokeScript("eval", new object[]
                    {
                        "result_content"
                    }).ToString());
                    if (jsonObject != null)
                    {
                        // The session is cleared before the signature check, so a page whose
                        // signature fails still leaves MemberSession reset.
                        MemberSession.Reset();
                        JObject content = new JObject();
                        // This copies every property except "cc", matched case-insensitively, in
                        // its original order. For example,
                        // {"timestamp":1,"cc":"X","login_info":{}} becomes
                        // {"timestamp":1,"login_info":{}}, and that copy is what gets signed.
                        foreach (var jproperty in jsonObject.Properties())
                        {
                            if (!string.Equals(jproperty.Name, "cc", StringComparison.InvariantCultureIgnoreCase))
                            {
                                content.Add(jproperty.Name, jproperty.Value);
                            }
                        }

                        // The base clock is set before, and regardless of, the signature check,
                        // but only when DateClock is not already running.
                        var jvalue = jsonObject.Value<long>("timestamp");
                        var serverTime = UnixTime.ToDateTime(jvalue);
                        if (!DateClock.IsClockRunning())
                        {
                            DateClock.SetBaseTime(serverTime.ToLocalTime());
                        }

                        // The timestamp is read again as a string, so the signed text uses its
                        // token text, for example "1700000000".
                        var flag = VerifySignature(content,
                            jsonObject.Value<string>("timestamp"),
                            jsonObject.Value<string>("cc")
                        );
                        if (flag)
                        {
                            MemberSession.Current().method_11((JObject)jsonObject["login_info"], DateTime.Now);
                            MemberSession.Current().method_17().method_0((JObject)jsonObject["auth_list"]);
                            MemberSession.Current().method_18((JObject)jsonObject["member_info"]);
                            DialogResult = DialogResult.OK;
                            Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
    }

    /// <summary>
    /// This cancels pop-up windows whose status text starts with "waf", ignoring case. Other
    /// pop-ups are allowed to open.
    /// </summary>
    private void webBrowser_NewWindow(object sender, CancelEventArgs e)
    {
        string statusText = ((WebBrowser)sender).StatusText;
        if (!string.IsNullOrEmpty(statusText))
        {
            if (statusText.StartsWith("waf", StringComparison.OrdinalIgnoreCase))
            {
                e.Cancel = true;
            }
        }
    }

    private void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
    {
        if (string.Equals(e.Url.Scheme, "res", StringComparison.CurrentCultureIgnoreCase))
        {
            e.Cancel = true;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        string originalString = e.Url.OriginalString;
        if (!string.IsNullOrEmpty(originalString))
        {
            if (originalString.StartsWith("waf://close", StringComparison.OrdinalIgnoreCase))
            {
                e.Cancel = true;
                DialogResult = DialogResult.Cancel;
                Close();
            }
            else if (originalString.StartsWith("waf://logininfo", StringComparison.OrdinalIgnoreCase))
            {
                e.Cancel = true;
                // Encoding.Default is the system ANSI code page on .NET Framework. It decodes any
                // percent-escaped bytes in the query.
                var nameValueCollection = BrowserHelper.ParseQueryString(e.Url.Query, Encoding.Default);
                var text = nameValueCollection["cc"];
                // Only the length of cc is checked here. A missing value or one with 31 characters
                // closes with Abort, and exactly 32 characters closes with OK.
                if (string.IsNullOrEmpty(text) || text.Length != 32)
                {
                    DialogResult = DialogResult.Abort;
                    Close();
                    return;
                }

                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }

    /// <summary>
    /// This builds salt + base64(timestamp) + "^_^waf^_^" + base64(compact payload JSON) +
    /// ":)was(:", then encodes the whole text as base64. It hashes that text with
    /// TextKeyProvider.HashString, uppercases the hash and compares it ordinally with the supplied
    /// signature. A missing timestamp fails the check outright.
    /// </summary>
    private bool VerifySignature(JObject payload, string timestamp, string signature)
    {
        if (string.IsNullOrEmpty(timestamp))
        {
            return false;
        }

        var stringBuilder = new StringBuilder();
        stringBuilder.Append("SIGNATURE_SALT_PLACEHOLDER");
        stringBuilder.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(timestamp)));
        stringBuilder.Append("^_^waf^_^");
        // The compact JSON keeps property order and escapes "/" as "\/". Any difference in order,
        // spacing or escaping from the signer's text changes the hash and fails the check.
        var s = payload.ToString(Newtonsoft.Json.Formatting.None).Replace("/", "\\/");
        stringBuilder.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(s)));
        stringBuilder.Append(":)was(:");
        var text = TextKeyProvider.HashString(Convert.ToBase64String(Encoding.UTF8.GetBytes(stringBuilder.ToString())),
            Encoding.UTF8).ToUpper();
        return string.Equals(signature, text);
    }

    protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
    {
        base.OnPreviewKeyDown(e);
        var keyData = e.KeyData;
        var keyCode = e.KeyCode;
        // Escape with no Ctrl or Alt sets Cancel, and Shift is still allowed. Setting DialogResult
        // on a modal form also closes it.
        if ((keyData & (Keys.Control | Keys.Alt)) == Keys.None && keyCode == Keys.Escape)
        {
            DialogResult = DialogResult.Cancel;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out a 410×475 dialog with no border, control box or taskbar entry, centered on its
    /// owner. The browser fills the form, with its context menu and scroll bars turned off and
    /// script errors suppressed.
    /// </summary>
    private void InitializeComponent()
    {
        this.webBrowser = new System.Windows.Forms.WebBrowser();
        this.SuspendLayout();
        // 
        // webBrowser
        // 
        this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
        this.webBrowser.IsWebBrowserContextMenuEnabled = false;
        this.webBrowser.Location = new System.Drawing.Point(0, 0);
        this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
        this.webBrowser.Name = "webBrowser";
        this.webBrowser.ScriptErrorsSuppressed = true;
        this.webBrowser.ScrollBarsEnabled = false;
        this.webBrowser.Size = new System.Drawing.Size(410, 475);
        this.webBrowser.TabIndex = 0;
        // 
        // WebForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(410, 475);
        this.ControlBox = false;
        this.Controls.Add(this.webBrowser);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "WebForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "WebForm";
        this.ResumeLayout(false);
    }
}
