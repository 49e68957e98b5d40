/*
 * Declares a COM view of a production entry that combines function and product info with its
 * production, license list, records, tags, aliases and state flags. StartActivation and
 * StartBatchActivation both return an IAsyncTask, and the batch form takes arrays of items and
 * counts. Priority is the only writable member.
 */
using System.Runtime.InteropServices;
using Syromex.AppFramework.Services;
using Syromex.AppFramework.Tasks;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("29E7372D-6FC1-4439-971F-02094DF73547")]
public interface IProductionEntry : IFunctionInfo, IProductInfo
{
	IProduction Production { get; }

	ILicenseCollection LicenseList { get; }

	IRecordCollection Records { get; }

	string[] Tags { get; }

	bool IsEnabled { get; }

	bool IsInstalled { get; }

	int ItemCount { get; }

	IAsyncTask StartActivation(ILicensedItem item, string name, int count, StorageKind storage, object state);

	IAsyncTask StartBatchActivation(IProductionItem[] items, string name, int[] counts, StorageKind storage, object state);

	string[] Aliases { get; }

	int Priority { get; set; }

	bool IsLocked { get; }

	bool IsHidden { get; }

	bool IsReadOnly { get; }

	string Notes { get; }
}
