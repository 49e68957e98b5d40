/*
 * Dual COM interface for license details read through SpecialName accessors, plus per-feature
 * status checks and an asynchronous verify. Email pairs a getter with a setter of the same name.
 * Slots follow declaration order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Syromex.AppFramework.Services;
using Syromex.AppFramework.Tasks;

[Guid("244B06D3-3522-4EBA-A200-A4A0237FD8A5")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[ComImport]
public interface ILicenseInfo
{
	[SpecialName]
	IFunctionInfo Holder();

	[SpecialName]
	string Key();

	[SpecialName]
	LicenseType Kind();

	[SpecialName]
	DateTime Expiry();

	[SpecialName]
	int SeatCount();

	[SpecialName]
	int UsedSeats();

	[SpecialName]
	int MaxSeats();

	[SpecialName]
	int GracePeriodDays();

	[SpecialName]
	bool IsTrial();

	[SpecialName]
	string[] Features();

	/// <summary>
	/// Status is checked for one named feature at a time; Features lists the names.
	/// </summary>
	AuthorizationStatus CheckStatus(string feature);

	/// <summary>
	/// Verification is asynchronous: the returned task carries the given state object back to
	/// whoever waits on it.
	/// </summary>
	IAsyncTask BeginVerify(string code, object state);

	[SpecialName]
	string Email();

	[SpecialName]
	void Email(string value);

	[SpecialName]
	bool IsActive();

	[SpecialName]
	bool IsValid();
}
