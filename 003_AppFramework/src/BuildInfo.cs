/// <summary>
/// Holds build constants; Build repeats the last part of the Version string.
/// </summary>
internal static class BuildInfo
{
    public const string Version = "2.4.3.241";

    public const int Build = 241;
}
