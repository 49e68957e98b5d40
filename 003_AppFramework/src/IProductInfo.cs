using System.Runtime.InteropServices;

/// <summary>
/// Slot order follows declaration, so Description's setter sits right after its getter.
/// </summary>
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("3BCE286D-F9C4-41C6-8888-B14AA6BC96B3")]
public interface IProductInfo
{
	string Title { get; }

	int Version { get; }

	string Publisher { get; }

	string Description { get; set; }

	string Copyright { get; }

	string Website { get; }
}
