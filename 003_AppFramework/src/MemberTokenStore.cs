/*
 * Keeps a signed-in member's profile next to the tokens handled by TokenStoreBase. It adds profile
 * fields to the XML that TokenStoreBase persists, and it can fill itself from a JSON sign-in
 * reply. ReadFromXml and WriteToXml call the base first and then handle their own child elements
 * on the same element, so both layers share one stored document. ReadFromJson sets the tokens and
 * member id through base setters, each of which clears the signed-out flag, and only afterwards
 * decides that flag itself. The explicit IDocumentInfo members expose the profile fields under
 * that interface's names; for example, Description returns the nickname and Location returns the
 * avatar URL.
 */
using System;
using System.Xml;
using Newtonsoft.Json.Linq;
using Syromex.AppFramework.Foundation;

internal class MemberTokenStore : TokenStoreBase, IDocumentInfo {
    /// <summary>
    /// Read from the "uid" element and separate from the base memberId. ReadFromJson never sets it,
    /// so it changes only through XML loading or ClearToken.
    /// </summary>
    protected string memberUid;
    protected string nickName;
    protected string email;
    protected string firstName;
    protected string lastName;
    protected string avatarUrl;
    /// <summary>
    /// Loaded with DateTime.MinValue passed as the fallback to DateHelper.ParseDate, and ClearToken
    /// resets it to that same value.
    /// </summary>
    protected DateTime createdDate;

    protected string forumLoginUrl;
    protected string forumLogoutUrl;

    /// <summary>
    /// ClearToken leaves this untouched, so a temporary id survives sign-out and is written again
    /// by the save that base.ClearToken performs.
    /// </summary>
    protected string tempMemberId;

    /// <summary>
    /// Persisted as "1" or "0". A missing element, or any text other than "1", reads back as false.
    /// </summary>
    internal bool isThirdPartyLogin;

    protected override void ReadFromXml(XmlElement element) {
        base.ReadFromXml(element);

        this.memberUid = XmlHelper.GetChildText(element, "uid");
        this.nickName = XmlHelper.GetChildText(element, "NickName");
        this.email = XmlHelper.GetChildText(element, "Email");
        this.firstName = XmlHelper.GetChildText(element, "FirstName");
        this.lastName = XmlHelper.GetChildText(element, "LastName");
        this.avatarUrl = XmlHelper.GetChildText(element, "AvatarUrl");

        this.createdDate = DateHelper.ParseDate(XmlHelper.GetChildText(element, "CreatedDate"), DateTime.MinValue);

        this.forumLoginUrl = XmlHelper.GetChildText(element, "ForumLoginUrl");
        this.forumLogoutUrl = XmlHelper.GetChildText(element, "ForumLogoutUrl");

        this.tempMemberId = XmlHelper.GetChildText(element, "TempMemberId");

        this.isThirdPartyLogin = XmlHelper.GetChildTextOrDefault(element, "IsThirdPartyLogin", "0") == "1";
    }

    protected override void WriteToXml(XmlElement element) {
        base.WriteToXml(element);

        XmlHelper.SetChildText(element, "uid", this.memberUid);
        XmlHelper.SetChildText(element, "NickName", this.nickName);
        XmlHelper.SetChildText(element, "Email", this.email);
        XmlHelper.SetChildText(element, "FirstName", this.firstName);
        XmlHelper.SetChildText(element, "LastName", this.lastName);
        XmlHelper.SetChildText(element, "AvatarUrl", this.avatarUrl);

        XmlHelper.SetChildText(element, "CreatedDate", DateHelper.FormatDate(this.createdDate));

        XmlHelper.SetChildText(element, "ForumLoginUrl", this.forumLoginUrl);
        XmlHelper.SetChildText(element, "ForumLogoutUrl", this.forumLogoutUrl);

        XmlHelper.SetChildText(element, "TempMemberId", this.tempMemberId);
        XmlHelper.SetChildText(element, "IsThirdPartyLogin", this.isThirdPartyLogin ? "1" : "0");
    }

    /// <summary>
    /// The base ClearToken runs last because it saves the file. Resetting the profile fields first
    /// makes that save write empty values instead of the old profile.
    /// </summary>
    public override void ClearToken() {
        this.memberUid = string.Empty;

        this.email = string.Empty;
        this.firstName = string.Empty;
        this.lastName = string.Empty;

        this.lastName = string.Empty;

        this.nickName = string.Empty;

        this.avatarUrl = string.Empty;

        this.forumLoginUrl = string.Empty;
        this.forumLogoutUrl = string.Empty;

        this.createdDate = DateTime.MinValue;

        this.isThirdPartyLogin = false;

        base.ClearToken();
    }

    public void ReadFromJson(JObject response, DateTime receivedTime) {
        this.UpdateAccessToken(new TokenValue(response.Value<string>("access_token"), receivedTime, response["access_token_expires"]));
        this.UpdateRefreshToken(new TokenValue(response.Value<string>("refresh_token"), receivedTime, response["refresh_token_expires"]));

        // Taking the sign-out decision below must follow this call and the token updates above,
        // because each of them clears the signed-out flag.
        this.SetMemberId(response.Value<string>("member_id"));
        this.SetBlacklisted(response.Value<bool>("is_blacklist"));

        this.forumLoginUrl = response.Value<string>("forum_login_url");
        if (string.IsNullOrEmpty(this.forumLoginUrl)) {
            // If this string not find in response, we use default url.
            this.forumLoginUrl = "http://forum.example/forum/";
        }

        // Unlike the login URL, no default is applied here.
        this.forumLogoutUrl = response.Value<string>("forum_logout_url");

        // A reply without a member id leaves the store signed out.
        this.SetSignedOut(string.IsNullOrEmpty(this.memberId));

        // Only a value of exactly 1 marks a third-party login; 0 or any other number leaves the
        // flag false.
        this.isThirdPartyLogin = response.Value<int>("is_tuser") == 1;
    }

    public string GetMemberUid() {
        return this.memberUid;
    }

    /// <summary>
    /// Returns the base member id, not memberUid.
    /// </summary>
    string IDocumentInfo.Path() {
        return this.memberId;
    }

    public string GetTempMemberId() {
        return this.tempMemberId;
    }

    internal void SetTempMemberId(string value) {
        this.tempMemberId = value;
    }

    string IDocumentInfo.Comment() {
        return this.firstName;
    }

    /// <summary>
    /// Sets the first name, which is the field that IDocumentInfo.Comment() returns.
    /// </summary>
    void IDocumentInfo.Owner(string value) {
        this.firstName = value;
    }

    /// <summary>
    /// This is a public method, separate from the explicit interface members, and it returns the
    /// last name. IDocumentInfo.Location(string) is what sets that field.
    /// </summary>
    public string Owner() {
        return this.lastName;
    }

    void IDocumentInfo.Location(string value) {
        this.lastName = value;
    }

    string IDocumentInfo.Description() {
        return this.nickName;
    }

    /// <summary>
    /// Sets the nickname, which IDocumentInfo.Description() reads. The argument-less Comment()
    /// reads the first name instead.
    /// </summary>
    void IDocumentInfo.Comment(string value) {
        this.nickName = value;
    }

    string IDocumentInfo.Label() {
        return this.email;
    }

    public void SetEmail(string value) {
        this.email = value;
    }

    string IDocumentInfo.Location() {
        return this.avatarUrl;
    }

    public void SetAvatarUrl(string value) {
        this.avatarUrl = value;
    }

    DateTime IDocumentInfo.CreatedAt() {
        return this.createdDate;
    }

    string IDocumentInfo.Author() {
        return this.forumLoginUrl;
    }

    string IDocumentInfo.Category() {
        return this.forumLogoutUrl;
    }

    /// <summary>
    /// Reports the third-party-login flag.
    /// </summary>
    bool IDocumentInfo.IsReadOnly() {
        return this.isThirdPartyLogin;
    }
}
