/// <summary>
/// Lifecycle stages with explicit values; Idle is zero, so it is the default.
/// </summary>
public enum ProcessState
{
	Idle = 0,
	Starting = 1,
	Running = 2,
	Stopped = 3,
}
