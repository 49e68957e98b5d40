using System;
using Newtonsoft.Json.Linq;

/// <summary>
/// The signed-in member of this process: the member token store, fed by the sign-in form with the
/// login info, the auth list and the member info of its result.
/// </summary>
internal class MemberSession : MemberTokenStore
{
    private static readonly object sessionLock = new object();

    private static MemberSession current;

    private readonly MemberAuthList authList = new MemberAuthList();

    /// <summary>
    /// Drops the current session; the next Current() loads a fresh one from the token file.
    /// </summary>
    public static void Reset()
    {
        lock (sessionLock)
        {
            current = null;
        }
    }

    public static MemberSession Current()
    {
        lock (sessionLock)
        {
            if (current == null)
            {
                current = new MemberSession();
            }
            return current;
        }
    }

    /// <summary>
    /// Takes the tokens and member id of a login reply and saves them.
    /// </summary>
    public void method_11(JObject loginInfo, DateTime receivedTime)
    {
        this.ReadFromJson(loginInfo, receivedTime);
        this.SaveToken();
    }

    public MemberAuthList method_17()
    {
        return this.authList;
    }

    /// <summary>
    /// Takes the member's profile and saves it.
    /// </summary>
    public void method_18(JObject memberInfo)
    {
        this.memberUid = memberInfo.Value<string>("uid");
        this.userName = memberInfo.Value<string>("user_name");
        this.nickName = memberInfo.Value<string>("nick_name");
        this.email = memberInfo.Value<string>("email");
        this.firstName = memberInfo.Value<string>("first_name");
        this.lastName = memberInfo.Value<string>("last_name");
        this.avatarUrl = memberInfo.Value<string>("avatar_url");
        this.createdDate = DateHelper.ParseDate(memberInfo.Value<string>("created_date"), DateTime.MinValue);
        this.SaveToken();
    }
}

/// <summary>
/// The authorizations the sign-in result lists for the member.
/// </summary>
internal class MemberAuthList
{
    private JObject items = new JObject();

    public void method_0(JObject authList)
    {
        this.items = authList ?? new JObject();
    }
}
