/*
 * Declares a COM starter for production tasks, and CoClass lets new IProductionTaskStarter()
 * create a ProductionTasks instance. Both start methods take an IProduction, three strings and
 * caller state. They differ only in taking a fourth string or an int limit.
 */
using System.Runtime.InteropServices;
using Syromex.AppFramework.Services;
using Syromex.AppFramework.Tasks;

[ComImport]
[CoClass(typeof(ProductionTasks))]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("D6912EA6-7E0A-4A30-8E7F-6380D8FB04D6")]
public interface IProductionTaskStarter : IClientControl
{
	IAsyncTask StartProduction(IProduction production, string first, string second, string third, string fourth, object state);

	IAsyncTask StartProductionWithLimit(IProduction production, string first, string second, string third, int limit, object state);

	void Cancel();
}
