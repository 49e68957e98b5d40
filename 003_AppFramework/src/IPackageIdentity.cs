/*
 * Declares a COM interface that adds package ID, vendor and version strings to INamespaceId.
 */
using System.Runtime.InteropServices;
using Syromex.AppFramework.Services;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("E8A9EC2C-76D2-49D8-964B-27A41C679E97")]
public interface IPackageIdentity : INamespaceId
{
	string PackageId { get; }

	string Vendor { get; }

	string Version { get; }
}
