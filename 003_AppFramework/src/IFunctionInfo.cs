using System.Runtime.InteropServices;

/// <summary>
/// What a licence or production item names: its id, name, description and picture.
/// </summary>
[ComImport]
[Guid(AppConstants.IdentifierGuid12)]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface IFunctionInfo
{
	string Id { get; }

	string Name { get; }

	string Description { get; }

	string PictureUrl { get; }
}
