/*
 * IUnknown-only interface for reading text by name into caller buffers; every method returns a raw
 * HRESULT that callers must check.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[ComImport]
[Guid("79eac9ec-baf9-11ce-8c82-00aa004ba90b")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface ITextTransfer
{
	/// <summary>
	/// SizeParamIndex 4 points at bufferSize, the fifth parameter counting from zero, so the
	/// marshaller copies that many chars back; written reports how many the callee filled.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int ReadText([MarshalAs(UnmanagedType.LPWStr)] string name, ProcessStep step, int flags, [Out] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4, ArraySubType = UnmanagedType.LPWStr)] char[] buffer, int bufferSize, out int written, int reserved);

	/// <summary>
	/// Same buffer contract as ReadText, but the text is selected by a string key instead of a
	/// ProcessStep.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int ReadTextAt([MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.LPWStr)] string key, int flags, [Out] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4, ArraySubType = UnmanagedType.LPWStr)] char[] buffer, int bufferSize, out int written, int reserved);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int CheckText([MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.LPWStr)] string key, int flags);

	/// <summary>
	/// Takes a raw buffer pointer, so the caller allocates it and frees it; nothing is marshalled
	/// back automatically.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int ReadTextFormat([MarshalAs(UnmanagedType.LPWStr)] string name, ExportFormat format, int flags, IntPtr buffer, int bufferSize, out int written, int reserved);
}
