using System;
using System.Runtime.InteropServices;
using Syromex.AppFramework.Tasks;

namespace Syromex.AppFramework.Services
{
	/// <summary>
	/// Base of the services that keep data in step with the framework's COM server.
	/// </summary>
	[ComImport]
	[Guid(AppConstants.IdentifierGuid3)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ISyncService
	{
	}

	/// <summary>
	/// The member session's events, as managed subscribers see them.
	/// </summary>
	[ComVisible(false)]
	[Guid(AppConstants.IdentifierGuid4)]
	public interface IMemberEvents
	{
		event AsyncTaskCompletedEventHandler StatusChanged;

		event EventHandler InfoChanged;

		event EventHandler LicenseChanged;
	}

	/// <summary>
	/// The source interface of the member session's connection point.
	/// </summary>
	[ComVisible(true)]
	[Guid(AppConstants.IdentifierGuid6)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IMemberEventHandlers
	{
		[DispId(1)]
		void StatusChanged(object sender, AsyncTaskCompletedEventArgs e);

		[DispId(2)]
		void InfoChanged(object sender, EventArgs e);

		[DispId(3)]
		void LicenseChanged(object sender, EventArgs e);
	}

	[ComImport]
	[Guid(AppConstants.IdentifierGuid7)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface INewsEvents
	{
	}

	[ComImport]
	[Guid(AppConstants.IdentifierGuid8)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ILicenseHolder
	{
	}

	[ComImport]
	[Guid(AppConstants.IdentifierGuid9)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface INamespaceId
	{
	}

	[ComImport]
	[Guid(AppConstants.IdentifierGuid10)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IProductionPackage
	{
	}

	[ComImport]
	[Guid(AppConstants.IdentifierGuid11)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IProduction
	{
	}

	[ComVisible(true)]
	public enum LicenseType
	{
		None = 0,
	}

	[ComVisible(true)]
	public enum AuthorizationStatus
	{
		None = 0,
	}

	[ComVisible(true)]
	public enum UpdatePackageType
	{
		None = 0,
	}
}
