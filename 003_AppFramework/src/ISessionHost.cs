/*
 * Dual COM session host, creatable as SessionHostImpl through its CoClass, that opens a named
 * session collection and lists the current ones.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Syromex.AppFramework.Services;

[Guid("EBC6578F-548D-4530-8D38-D081FF822349")]
[CoClass(typeof(SessionHostImpl))]
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface ISessionHost : INewsEvents, IClientControl, IDisposable
{
	ISessionCollection OpenSession(string name);

	[SpecialName]
	ISessionCollection Sessions();
}
