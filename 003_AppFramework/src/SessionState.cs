/// <summary>
/// Session states 0 to 4 returned by ISessionItem.Status; an unset value reads as Idle.
/// </summary>
public enum SessionState
{
    Idle,
    Opening,
    Active,
    Closing,
    Closed
}
