/// <summary>
/// Read, write or both; ExecuteWithMode and ExecuteBulk take it as their mode argument.
/// </summary>
public enum DataMode
{
    Read,
    Write,
    ReadWrite
}
