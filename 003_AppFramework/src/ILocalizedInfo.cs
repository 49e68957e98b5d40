/*
 * Declares a COM dual interface that describes one locale by numeric ID, local and display names,
 * and a culture string.
 */
using System.Runtime.InteropServices;

[ComImport]
[Guid("42ABAEBE-CB57-475D-9BCF-D6B95A86A27A")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface ILocalizedInfo
{
	int LocaleId { get; }

	string LocalName { get; }

	string DisplayName { get; }

	string Culture { get; }
}
