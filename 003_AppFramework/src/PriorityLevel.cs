/// <summary>
/// Priority levels 0 to 2, returned by ISessionItem.Priority; an unset value reads as Low.
/// </summary>
public enum PriorityLevel
{
    Low,
    Normal,
    High
}
