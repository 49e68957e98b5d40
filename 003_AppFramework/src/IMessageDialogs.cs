/*
 * Declares a COM dual interface for message boxes and dialogs that also extends IClientControl and
 * IDisposable. The CoClass attribute lets C# code write new IMessageDialogs(), which creates a
 * MessageDialogs instance. The synchronous Show methods return a ModalResult, while the Async
 * variants and ShowProgressAsync return an IAsyncTask. The Set methods take a name string that
 * selects which element gets the text, color, timeout or visibility. Because the interface is
 * dual, declaration order fixes the vtable slots, so members must not be reordered or inserted in
 * the middle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Syromex.AppFramework.Common;
using Syromex.AppFramework.Tasks;

[ComImport]
[CoClass(typeof(MessageDialogs))]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("08E20642-7527-4F01-A13A-892BB65C20E8")]
public interface IMessageDialogs : IClientControl, IDisposable
{
	/// <summary>
	/// SysInt marshals the owner handle as a native-size integer, so the same declaration fits both
	/// 32-bit and 64-bit processes.
	/// </summary>
	ModalResult ShowMessage([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text);

	/// <summary>
	/// Returns an IAsyncTask instead of a ModalResult, so the caller gets the outcome from the task
	/// and not from the call.
	/// </summary>
	IAsyncTask ShowMessageAsync([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text, bool modal);

	ModalResult ShowWarning([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text);

	ModalResult ShowError([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text);

	ModalResult ShowInfo([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text);

	ModalResult ShowQuestion([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text);

	ModalResult ShowConfirm([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text);

	ModalResult ShowAlert([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text);

	ModalResult ShowCheck([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text, bool isChecked);

	ModalResult ShowInput([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text, string defaultValue);

	/// <summary>
	/// ShowProgressAsync is the only Show method that takes no owner handle.
	/// </summary>
	IAsyncTask ShowProgressAsync(string text, string title);

	ModalResult ShowNotice([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text);

	ModalResult ShowDetails([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text);

	IAsyncTask ShowDialogAsync([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text, bool modal);

	string Caption { get; set; }

	ModalResult ShowWithTitle([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text, string title);

	void CloseDialog([MarshalAs(UnmanagedType.SysInt)] IntPtr owner);

	void SetTimeout(string name, int timeout);

	ModalResult ShowOptions([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text, string title, bool firstOption, bool secondOption);

	void SetColor(string name, Color color);

	ModalResult ShowWithOptions([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text, string title, bool firstOption, bool secondOption, string extra);

	void ClearDialogs();

	void SetHeader(string header);

	void SetText(string name, string text);

	void SetVisible(string name, bool visible);

	ModalResult ShowLabeled([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text, string label);

	ModalResult ShowAt([MarshalAs(UnmanagedType.SysInt)] IntPtr owner, string text, Point location);
}
