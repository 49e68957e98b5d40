/// <summary>
/// Six sizes numbered 0 to 5, so an unset field reads as Size0.
/// </summary>
public enum BufferSize
{
    Size0,
    Size1,
    Size2,
    Size3,
    Size4,
    Size5
}
