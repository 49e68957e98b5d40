/*
 * Declares a minimal COM starter whose Start takes caller state and returns an IAsyncTask.
 */
using System.Runtime.InteropServices;
using Syromex.AppFramework.Tasks;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("C838C9C9-6B3F-43E3-B9C4-056CF19E3595")]
public interface ITaskStarter
{
	IAsyncTask Start(object state);
}
