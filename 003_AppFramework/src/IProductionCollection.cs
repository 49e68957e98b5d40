/*
 * Declares a COM collection of IStatusInfo entries, found by name or index. It can also start a
 * file download, which returns an IDownloadFileTask, and can be refreshed.
 */
using System.Collections;
using System.Runtime.InteropServices;
using Syromex.AppFramework.Services;
using Syromex.AppFramework.Tasks;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("B12BDD9A-F30F-42CF-BE28-BF8CA14D1014")]
public interface IProductionCollection : ISyncService, ICollection
{
	IStatusInfo GetProduction(string name);

	IStatusInfo this[int index]
	{
		get;
	}

	IDownloadFileTask DownloadFile(string fileName, object state);

	void Refresh();
}
