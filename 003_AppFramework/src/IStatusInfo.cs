/*
 * Dual COM interface for read-only status details: a code, texts, a severity and a retry count.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[ComImport]
[Guid("0E7717EC-94EE-4621-B38A-BF12F23FA05A")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface IStatusInfo
{
	[SpecialName]
	int Code();

	[SpecialName]
	string Message();

	[SpecialName]
	string Detail();

	[SpecialName]
	string Source();

	[SpecialName]
	string Hint();

	[SpecialName]
	int Severity();

	[SpecialName]
	int Retries();
}
