/*
 * Declares a COM task that extends IAsyncTask with ContinueWith, which takes caller state and
 * returns another IAsyncTask.
 */
using System.Runtime.InteropServices;
using Syromex.AppFramework.Tasks;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("D91229DC-ABA4-4F14-AA1F-4E7E40F18B90")]
public interface IChainedTask : IAsyncTask
{
	IAsyncTask ContinueWith(object state);
}
