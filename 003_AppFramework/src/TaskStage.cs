/// <summary>
/// Task stages valued 0 (Pending) to 6 (Completed); an unset field reads as Pending.
/// </summary>
internal enum TaskStage
{
    Pending,
    Queued,
    Started,
    Paused,
    Canceled,
    Failed,
    Completed
}
