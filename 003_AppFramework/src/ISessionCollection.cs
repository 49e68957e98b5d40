/*
 * Dual COM collection of session items, reached through either GetItem or an equivalent read-only
 * indexer.
 */
using System.Collections;
using System.Runtime.InteropServices;
using Syromex.AppFramework.Services;

[Guid("54397E23-CEDE-402B-9B62-F16D01836EE7")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[ComImport]
public interface ISessionCollection : ISyncService, ICollection
{
	ISessionItem GetItem(int index);

	ISessionItem this[int index]
	{
		get;
	}
}
