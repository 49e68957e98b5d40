/*
 * Declares a COM event argument that carries the IProduction a production event refers to.
 */
using System.Runtime.InteropServices;
using Syromex.AppFramework.Services;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("92DE42FC-7849-4FC3-A538-1296E220551B")]
public interface IProductionEventArgs
{
	IProduction Production { get; }
}
