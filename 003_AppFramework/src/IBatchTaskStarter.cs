/*
 * Declares a COM dual interface whose one method takes string items, a flag and caller state, and
 * returns a chainable task.
 */
using System.Runtime.InteropServices;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("71F93478-CF36-433C-B5BA-A6543DE4244A")]
public interface IBatchTaskStarter
{
	IChainedTask StartBatch(string[] items, bool flag, object state);
}
