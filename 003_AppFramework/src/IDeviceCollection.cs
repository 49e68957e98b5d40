/*
 * Declares a COM collection of ILicenseInfo items. Items are found by name through GetDevice or by
 * position through the indexer, and the collection is also an ISyncService.
 */
using System.Collections;
using System.Runtime.InteropServices;
using Syromex.AppFramework.Services;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("417FE50D-9E08-4177-8CB0-CCA79E41B190")]
public interface IDeviceCollection : ISyncService, ICollection
{
	ILicenseInfo GetDevice(string name);

	ILicenseInfo this[int index]
	{
		get;
	}

}
