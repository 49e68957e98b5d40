/*
 * Declares a COM dual control interface whose members carry fixed dispatch IDs for late-bound
 * callers.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("D813BFF4-E07D-472C-BE70-E10E7B2F021A")]
public interface IClientControl
{
	/// <summary>
	/// PreserveSig hands back the native HRESULT as this int instead of turning a failure into an
	/// exception.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[DispId(1)]
	[return: MarshalAs(UnmanagedType.Error)]
	int GetResultCode();

	/// <summary>
	/// With PreserveSig and a void return, the native method is declared to return nothing, so no
	/// HRESULT is checked.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[DispId(2)]
	void Disconnect();

	/// <summary>
	/// Without PreserveSig, a failing HRESULT from SetEnabled surfaces as an exception.
	/// </summary>
	[DispId(3)]
	void SetEnabled(bool enabled);
}
