/*
 * Dual COM preference store keyed by name, with a CoClass so new IPreferenceStore() creates a
 * PreferenceStoreImpl.
 */
using System.Runtime.InteropServices;

[Guid("BFEAAC7D-3760-4535-8FFF-73EF15309817")]
[CoClass(typeof(PreferenceStoreImpl))]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[ComImport]
public interface IPreferenceStore : IClientControl
{
	string GetPreference(string name);

	bool IsMatch(string name, string value);

	bool IsAllowed(string name, string value);

	bool HasAccess(string name, string value);

	void SetPreference(string name, string value);

	void RemovePreference(string name);

	/// <summary>
	/// The checksum is computed from the given seed and returned as a 64-bit value.
	/// </summary>
	long ComputeChecksum(int seed);
}
