/*
 * Declares a COM view of a licensed item: its type, kind, seat and user limits, valid days,
 * features, and amount and discount collections. LicenseKey is its only writable member.
 */
using System.Runtime.InteropServices;
using Syromex.AppFramework.Services;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("586745B6-A11E-429C-8830-B2FE160B0CCF")]
public interface ILicensedItem : ILicenseHolder
{
	LicenseType LicenseType { get; }

	LayerLevel LicenseKind { get; }

	int SeatCount { get; }

	string LicenseKey { get; set; }

	INumericCollection Amounts { get; }

	INumericCollection Discounts { get; }

	string[] Features { get; }

	int ValidDays { get; }

	int MaxUsers { get; }
}
