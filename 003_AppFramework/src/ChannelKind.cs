/// <summary>
/// Four channel kinds valued 0 to 3; an unset field reads as Channel0.
/// </summary>
public enum ChannelKind
{
    Channel0,
    Channel1,
    Channel2,
    Channel3
}
