/// <summary>
/// uint-backed levels 0 to 4, passed natively as unsigned by IEntryWriter.SetAccess.
/// </summary>
public enum RetryPolicy : uint
{
    Level0,
    Level1,
    Level2,
    Level3,
    Level4
}
