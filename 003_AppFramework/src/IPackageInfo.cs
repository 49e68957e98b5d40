using System.Runtime.InteropServices;
using Syromex.AppFramework.Tasks;

/// <summary>
/// Setters occupy their own slots right after each getter, so adding or dropping a set accessor
/// shifts every later member.
/// </summary>
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("AB12436C-A27D-49B9-BC95-D28555CFC7A6")]
public interface IPackageInfo
{
	string PackageName { get; }

	int FileCount { get; }

	/// <summary>
	/// Install runs as an asynchronous task rather than blocking the caller.
	/// </summary>
	IAsyncTask StartInstall(object state);

	string Author { get; }

	string Publisher { get; }

	string Copyright { get; }

	string Website { get; }

	string Category { get; set; }

	string Language { get; set; }

	string Region { get; set; }

	string Edition { get; set; }

	string Platform { get; set; }

	string Format { get; set; }

	/// <summary>
	/// The setter replaces the array as a whole.
	/// </summary>
	IPackageIdentity[] Components { get; set; }

	string Label { get; set; }

	string Summary { get; set; }

	string Note { get; set; }

	string Comment { get; set; }
}
