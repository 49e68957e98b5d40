/*
 * Declares a COM session interface that combines sync, member events, document info and a generic
 * Start. It adds a device collection and starters for sync, upload, link, download and file
 * download, each taking caller state and returning a task.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Syromex.AppFramework.Services;
using Syromex.AppFramework.Tasks;

[ComImport]
[Guid("86B47A2D-C386-4E7A-80E5-FE9757688838")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface IMemberSession : ISyncService, IMemberEvents, IDocumentInfo, ITaskStarter
{
	IDeviceCollection Devices { get; }

	IAsyncTask StartSync(object state);

	/// <summary>
	/// IStream is the COM stream type, so uploads and downloads pass data as a native stream rather
	/// than a .NET Stream.
	/// </summary>
	IAsyncTask StartUpload(IStream stream, string name, object state);

	IAsyncTask StartLink(string source, string target, object state);

	IAsyncTask StartDownload(IStream stream, string name, object state);

	IDownloadFileTask StartFileDownload(object state);
}
