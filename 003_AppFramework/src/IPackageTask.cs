/*
 * Declares a COM async task that also exposes the IPackageInfo it works on.
 */
using System.Runtime.InteropServices;
using Syromex.AppFramework.Tasks;

[ComImport]
[Guid("849C7A07-DCF6-4545-B61E-9CDBE96E9E1E")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface IPackageTask : IAsyncTask
{
	IPackageInfo PackageInfo { get; }
}
