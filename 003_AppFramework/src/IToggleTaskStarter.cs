/*
 * Declares a COM starter whose StartToggle takes an enabled flag and caller state and returns an
 * IAsyncTask.
 */
using System.Runtime.InteropServices;
using Syromex.AppFramework.Tasks;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("009264C9-6383-4EBA-827F-14672EA5EC4A")]
public interface IToggleTaskStarter
{
	IAsyncTask StartToggle(bool enabled, object state);
}
