/*
 * Declares a COM collection of ILicensedItem entries. GetLicense and the indexer both take an int
 * position, and the collection also implements ISyncService.
 */
using System.Collections;
using System.Runtime.InteropServices;
using Syromex.AppFramework.Services;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("813A395F-E126-44F1-8FCE-03CA3B32009D")]
public interface ILicenseCollection : ISyncService, ICollection
{
	ILicensedItem GetLicense(int index);

	ILicensedItem this[int index]
	{
		get;
	}

}
