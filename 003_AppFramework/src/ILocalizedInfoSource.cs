/*
 * Declares a COM interface that pairs a ValidationFlags source kind with the collection of locales
 * it supplies.
 */
using System.Runtime.InteropServices;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("F330B61B-3377-46F4-AA23-99F43F6F11CC")]
public interface ILocalizedInfoSource
{
	ValidationFlags SourceKind { get; }

	ILocalizedInfoCollection Locales { get; }
}
