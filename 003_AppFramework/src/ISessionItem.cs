/*
 * Dual COM view of one session item, read through SpecialName accessor methods whose slot order
 * follows declaration order. Status returns a SessionState and Priority a PriorityLevel.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[Guid("E753FC5C-2F07-4215-A88A-9A5EFE2E92EB")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[ComImport]
public interface ISessionItem
{
	[SpecialName]
	int Id();

	[SpecialName]
	SessionState Status();

	[SpecialName]
	string[] Tags();

	[SpecialName]
	string Title();

	[SpecialName]
	string Summary();

	[SpecialName]
	string Url();

	[SpecialName]
	PriorityLevel Priority();

	[SpecialName]
	string Owner();

	[SpecialName]
	string Notes();

	[SpecialName]
	int Size();

	[SpecialName]
	int Width();

	[SpecialName]
	int Height();

	[SpecialName]
	DateTime CreatedAt();

	[SpecialName]
	DateTime UpdatedAt();

	/// <summary>
	/// IsLocked is the only writable member: a bool getter and a void setter that share one name.
	/// </summary>
	[SpecialName]
	bool IsLocked();

	[SpecialName]
	void IsLocked(bool value);
}
