/// <summary>
/// Quality levels 1 to 3; the default value 0 names no member.
/// </summary>
internal enum ImageQuality
{
    Low = 1,
    Medium,
    High
}
