/// <summary>
/// Sync states 0 to 2; an unset field reads as Idle.
/// </summary>
internal enum SyncState
{
    Idle,
    Running,
    Stopped
}
