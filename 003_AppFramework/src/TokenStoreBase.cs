/*
 * Holds the access and refresh tokens plus the member id, user name and blacklist flag, and
 * persists them in one XML file whose path PathHelper supplies. The constructor loads that file
 * immediately. Subclasses extend the format by overriding ReadFromXml and WriteToXml; SaveToken
 * calls WriteToXml on a fresh TokenStore root. A separate signed-out flag, which is never saved,
 * is set by ClearToken and SetSignedOut and cleared by every update of the tokens or member id.
 * IsTokenValid combines that flag with the member id and the access token.
 */
using System;
using System.IO;
using System.Xml;
using Syromex.AppFramework.Foundation;

internal class TokenStoreBase {
    private TokenValue accessToken;
    private TokenValue refreshToken;

    protected string userName;
    protected string memberId;
    protected bool blacklisted;

    private bool signedOut;
    /// <summary>
    /// Static, so loads and saves from every instance in the process take turns on the file.
    /// </summary>
    private static readonly object fileLock = new object();

    public TokenStoreBase() {
        accessToken = new TokenValue();
        refreshToken = new TokenValue();

        this.memberId = string.Empty;

        // Because this calls the virtual ReadFromXml, a subclass override runs before the
        // subclass's own constructor body.
        this.LoadToken();
    }

    public void LoadToken() {
        try {
            string filepath = PathHelper.GetTokenStorePath();

            // A missing file leaves the defaults set in the constructor. Load errors are logged
            // and never rethrown.
            if (File.Exists(filepath)) {
                XmlDocument document;
                lock (fileLock) {
                    document = XmlFileIO.LoadDocument(PathHelper.GetTokenStorePath(), System.Text.Encoding.UTF8);
                }

                XmlElement element = document.DocumentElement;
                if (element != null) {
                    this.ReadFromXml(element);
                }
            }
        }
        catch (Exception exp) {
            Logger.Error("Load Token Error: ", exp);
        }
    }

    public void SaveToken() {
        string filepath = PathHelper.GetTokenStorePath();

        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;

        XmlElement element = document.CreateElement("TokenStore");
        document.AppendChild(element);

        this.WriteToXml(element);

        // Unlike LoadToken, this does not catch write failures, so they reach the caller,
        // including ClearToken.
        lock (fileLock) {
            XmlFileIO.SaveDocument(document, filepath, System.Text.Encoding.UTF8, FileEncodingMode.NoBom);
        }
    }

    protected virtual void ReadFromXml(XmlElement element) {
        this.accessToken.ReadFromXml(XmlHelper.FindChild(element, "AccessToken") as XmlElement);
        this.refreshToken.ReadFromXml(XmlHelper.FindChild(element, "RefreshToken") as XmlElement);

        this.memberId = XmlHelper.GetChildText(element, "MemberId");
        this.userName = XmlHelper.GetChildText(element, "UserName");
        // If bool.Parse rejects the text, it throws after the tokens and ids above were already
        // read. LoadToken's catch then keeps that partial state, and any subclass fields read
        // after the base call stay unread.
        this.blacklisted = bool.Parse(XmlHelper.GetChildTextOrDefault(element, "Blacklist", "False"));
    }

    protected virtual void WriteToXml(XmlElement element) {
        this.accessToken.WriteToXml(XmlHelper.FindOrCreateChild(element, "AccessToken"));
        this.refreshToken.WriteToXml(XmlHelper.FindOrCreateChild(element, "RefreshToken"));

        XmlHelper.SetChildText(element, "MemberId", this.memberId);
        XmlHelper.SetChildText(element, "UserName", this.userName);

        XmlHelper.SetChildValue(element, "Blacklist", this.blacklisted);
    }

    /// <summary>
    /// The blacklist flag is not reset here, so the saved file keeps it.
    /// </summary>
    public virtual void ClearToken() {
        this.memberId = string.Empty;
        this.userName = string.Empty;

        this.accessToken.Clear();
        this.refreshToken.Clear();

        this.signedOut = true;

        // reset editingToken
        this.SaveToken();
    }

    /// <summary>
    /// For example, after ClearToken the signed-out flag alone makes this false until a token
    /// update or SetMemberId clears it. LoadToken does not touch that flag.
    /// </summary>
    public bool IsTokenValid() {
        return !this.signedOut && !string.IsNullOrEmpty(this.memberId) && this.accessToken.IsValid();
    }

    public void SetSignedOut(bool signedOut) {
        this.signedOut = signedOut;
    }

    /// <summary>
    /// The field is never replaced, so every call returns the same object, and later CopyFrom
    /// updates act on that same object.
    /// </summary>
    public TokenValue GetAccessToken() {
        return this.accessToken;
    }

    public void UpdateAccessToken(TokenValue token) {
        this.accessToken.CopyFrom(token);
        this.signedOut = false;
    }

    public TokenValue GetRefreshToken() {
        return this.refreshToken;
    }

    public void UpdateRefreshToken(TokenValue token) {
        this.refreshToken.CopyFrom(token);
        this.signedOut = false;
    }

    internal string GetMemberId() {
        return memberId;
    }

    internal void SetMemberId(string value) {
        memberId = value;
        // Clears the signed-out flag even for an empty id. Callers that need the empty case
        // treated as signed out must set the flag afterwards, as MemberTokenStore.ReadFromJson
        // does.
        signedOut = false;
    }

    public string GetUserName() {
        return this.userName;
    }

    public void SetUserName(string value) {
        this.userName = value;
    }

    public bool IsBlacklisted() {
        return this.blacklisted;
    }

    public void SetBlacklisted(bool value) {
        this.blacklisted = value;
    }
}
