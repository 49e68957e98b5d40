/// <summary>
/// Three-way status; Unset is zero, so an unassigned field reads Unset.
/// </summary>
public enum ResultCode
{
	Unset = 0,
	Active = 1,
	Inactive = 2,
}
