/*
 * Declares a COM collection of IRecordSet entries, found by name or position, that also implements
 * ISyncService.
 */
using System.Collections;
using System.Runtime.InteropServices;
using Syromex.AppFramework.Services;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("93FF3A01-3969-483F-B4E8-A53766C8F512")]
public interface IRecordCollection : ISyncService, ICollection
{
	IRecordSet GetRecord(string name);

	IRecordSet this[int index]
	{
		get;
	}

}
