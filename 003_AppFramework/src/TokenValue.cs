using System;
using System.Xml;
using Newtonsoft.Json.Linq;

/// <summary>
/// A token with the time it expires. The expiry of a login reply is a number of seconds from the
/// time the reply was received, or a date; a date keeps its time zone.
/// </summary>
internal class TokenValue
{
    private string token;

    private DateTime expires;

    public TokenValue()
    {
        this.Clear();
    }

    public TokenValue(string token, DateTime received, JToken expires)
    {
        this.token = token;
        long seconds;
        string text = (string)expires;
        if (expires != null && expires.Type == JTokenType.Date)
            this.expires = (DateTime)expires;
        else
            this.expires = long.TryParse(text, out seconds) ? received.AddSeconds(seconds) : DateHelper.ParseDate(text, received);
    }

    /// <summary>
    /// A missing element clears the token.
    /// </summary>
    public void ReadFromXml(XmlElement element)
    {
        this.Clear();
        if (element != null)
        {
            this.token = XmlHelper.GetChildText(element, "Token");
            this.expires = DateHelper.ParseDate(XmlHelper.GetChildText(element, "Expires"), DateTime.MinValue);
        }
    }

    public void WriteToXml(XmlElement element)
    {
        XmlHelper.SetChildText(element, "Token", this.token);
        XmlHelper.SetChildText(element, "Expires", DateHelper.FormatDate(this.expires));
    }

    public void Clear()
    {
        this.token = string.Empty;
        this.expires = DateTime.MinValue;
    }

    /// <summary>
    /// Set and not yet expired by the framework's clock, both taken as universal time.
    /// </summary>
    public bool IsValid()
    {
        return !string.IsNullOrEmpty(this.token) && DateClock.CurrentUtcTime() < this.expires.ToUniversalTime();
    }

    public void CopyFrom(TokenValue other)
    {
        this.token = other.token;
        this.expires = other.expires;
    }
}
