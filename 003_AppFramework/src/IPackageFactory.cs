/*
 * Declares a COM factory. CreatePackage builds an IProductionPackage from identity, vendor, size,
 * location and description values, and RegisterPackage takes an id, name and location.
 */
using System.Runtime.InteropServices;
using Syromex.AppFramework.Services;

[ComImport]
[Guid("AE0E9AC6-941D-4FB1-9E71-FB3B8B0D1834")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface IPackageFactory
{
	IProductionPackage CreatePackage(string id, string name, string version, string vendor, int size, string location, string description);

	void RegisterPackage(string id, string name, string location);
}
