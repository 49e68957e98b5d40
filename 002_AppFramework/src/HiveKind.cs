/// <summary>
/// The registry hive to open; the value is the access mask the hive is opened with.
/// </summary>
public enum HiveKind
{
	/// <summary>
	/// KEY_READ.
	/// </summary>
	CurrentUser = 0x20019,
}
