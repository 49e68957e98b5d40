/*
 * Opens the current user's registry hive through the native RegOpenCurrentUser call and turns a
 * raw registry handle into a managed RegistryKey. That conversion reaches the framework's
 * non-public SafeRegistryHandle and RegistryKey constructors by reflection, choosing the
 * constructor signature from the runtime's major version.
 */
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System;
using System.Reflection;
using System.Runtime.InteropServices;

public static class RegistryHelper
{
	[DllImport("advapi32.dll", CharSet = CharSet.Auto, EntryPoint = "RegOpenCurrentUser")]
	public static extern int RegOpenCurrentUser(int samDesired, out IntPtr result);

	public static IntPtr OpenCurrentUserHandle(HiveKind hiveKind)
	{
		IntPtr handle = IntPtr.Zero;
		// The native status code is discarded, so the returned handle is the only result the
		// caller sees.
		RegistryHelper.RegOpenCurrentUser((int)hiveKind, out handle);
		return handle;
	}

	public static RegistryKey CreateRegistryKeyFromHandle(IntPtr handle, bool writable, bool ownsHandle)
	{
		Type handleType = typeof(SafeHandleZeroOrMinusOneIsInvalid).Assembly.GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle");
		ConstructorInfo handleConstructor = handleType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[2]
		{
			typeof(nint),
			typeof(bool)
		}, null);
		// ownsHandle decides whether releasing the safe handle also closes the native key.
		object safeHandle = handleConstructor.Invoke(new object[2]
		{
			handle,
			ownsHandle
		});
		// When the runtime's major version isn't 2 the RegistryKey constructor takes an extra
		// RegistryView argument, and 0 is supplied for it below.
		ConstructorInfo keyConstructor = typeof(RegistryKey).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, (Environment.Version.Major != 2) ? new Type[3]
		{
			handleType,
			typeof(bool),
			handleType.Assembly.GetType("Microsoft.Win32.RegistryView")
		} : new Type[2]
		{
			handleType,
			typeof(bool)
		}, null);
		return (RegistryKey)keyConstructor.Invoke((Environment.Version.Major != 2) ? new object[3]
		{
			safeHandle,
			writable,
			0
		} : new object[2]
		{
			safeHandle,
			writable
		});
	}
}
