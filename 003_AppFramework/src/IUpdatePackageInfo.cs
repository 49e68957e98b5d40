/*
 * Declares a read-only COM description of an update package: names, download URL, dates, size,
 * checksum, version parts and label, type, mandatory flag and release notes.
 */
using System;
using System.Runtime.InteropServices;
using Syromex.AppFramework.Services;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("92889FA5-7726-4880-957E-70C41DCE87A8")]
public interface IUpdatePackageInfo
{
	string PackageName { get; }

	string Title { get; }

	string DownloadUrl { get; }

	/// <summary>
	/// DateTime is marshaled across COM as an OLE DATE by default.
	/// </summary>
	DateTime ReleaseDate { get; }

	/// <summary>
	/// FileSize is a long, so it can hold sizes beyond the int range.
	/// </summary>
	long FileSize { get; }

	string Checksum { get; }

	int MajorVersion { get; }

	int MinorVersion { get; }

	string VersionLabel { get; }

	UpdatePackageType PackageType { get; }

	bool IsMandatory { get; }

	string ReleaseNotes { get; }

	DateTime LastModified { get; }
}
