/*
 * Builds XML error reports and hands them to WAF.ExceptionServices under the id given to Init,
 * together with any queued files and, for exceptions, a dump file. Unhandled exceptions reach
 * CaptureException through the two handler methods. CaptureException fills the location fields
 * from the exception's top frame, lets exceptionHandled subscribers adjust the reporter, then
 * sends a crash report. createReport and createRecord instead take the location from their own
 * caller's frame and send an exception report or a useerror record. Files queued with
 * AddAdditionalFile and AddResourceFile are checked against size limits that EnsureSizeLimits
 * loads on first use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;

namespace Syromex.AppFramework.Foundation;

/// <summary>
/// Each instance collects one report's fields and file lists; the callback list and the application
/// id are static and shared by all instances.
/// </summary>
public class CrashReporter
{
	/// <summary>
	/// Subscribers receive the reporter that is about to send the crash report, so they can set
	/// ErrorAction, ErrorCode or add files on it before it goes out.
	/// </summary>
	public delegate void ExceptionHandledCallback(Exception exception, CrashReporter reporter);

	/// <summary>
	/// Selects the errtype text that GetErrorTypeName writes into the report.
	/// </summary>
	private enum ErrorKind
	{
		UseError,
		Exception,
		Crash
	}

	/// <summary>
	/// Backing field for exceptionHandled, changed only through the compare-and-swap loops in its
	/// accessors.
	/// </summary>
	private static ExceptionHandledCallback exceptionHandledCallback;

	/// <summary>
	/// Set by Init; while null or empty, createRecord and SendReport return without doing anything.
	/// </summary>
	private static string appId;

	/// <summary>
	/// The location and user fields below become report elements; any left unset are written as
	/// empty elements.
	/// </summary>
	private string errorAction;

	private string errorCode;

	private string errorSrcFile;

	private string errorSrcLine;

	private string errorModule;

	private string errorPosition;

	private string errorHash;

	private string errorClass;

	private string errorFunction;

	/// <summary>
	/// A path may sit in only one of the two lists, compared by plain string equality, so two
	/// spellings of the same path count as different files.
	/// </summary>
	private List<string> additionalFiles;

	private List<string> resourceFiles;

	/// <summary>
	/// Byte limits that stay zero until EnsureSizeLimits fills them while the first file is being
	/// added.
	/// </summary>
	private long maxResourceFileSize;

	private long maxAdditionalFileSize;

	public string ErrorAction
	{
		set
		{
			errorAction = value;
		}
	}

	public string ErrorCode
	{
		set
		{
			errorCode = value;
		}
	}

	/// <summary>
	/// CaptureCallerInfo and CaptureExceptionInfo overwrite this field, so a value set before
	/// createRecord or createReport is replaced; only a value set by an exceptionHandled subscriber
	/// reaches a crash report.
	/// </summary>
	public string ErrorSrcfile
	{
		set
		{
			errorSrcFile = value;
		}
	}

	public string ErrorSrcline
	{
		set
		{
			errorSrcLine = value;
		}
	}

	/// <summary>
	/// The C runtime _exit ends the process at once with the given status, without running managed
	/// cleanup.
	/// </summary>
	[DllImport("msvcrt.dll", EntryPoint = "_exit", ExactSpelling = true, SetLastError = true)]
	private static extern uint _exit(int status);

	public static event ExceptionHandledCallback exceptionHandled
	{
		// Lock-free add that combines with the value just read and publishes only if the field
		// still holds it; if another thread changed the field meanwhile, CompareExchange returns
		// the newer value and the loop retries on that.
		add
		{
			ExceptionHandledCallback current = exceptionHandledCallback;
			ExceptionHandledCallback previous;
			do
			{
				previous = current;
				ExceptionHandledCallback combined = (ExceptionHandledCallback)Delegate.Combine(previous, value);
				current = Interlocked.CompareExchange(ref exceptionHandledCallback, combined, previous);
			}
			while (current != previous);
		}
		// Same retry loop for removal; removing a delegate that is not subscribed leaves the field
		// unchanged and the loop exits after one pass.
		remove
		{
			ExceptionHandledCallback current = exceptionHandledCallback;
			ExceptionHandledCallback previous;
			do
			{
				previous = current;
				ExceptionHandledCallback remaining = (ExceptionHandledCallback)Delegate.Remove(previous, value);
				current = Interlocked.CompareExchange(ref exceptionHandledCallback, remaining, previous);
			}
			while (current != previous);
		}
	}

	/// <summary>
	/// Must be called with a non-empty id before any report is sent; a later call replaces the id
	/// for all instances.
	/// </summary>
	public static void Init(string appid)
	{
		appId = appid;
	}

	/// <summary>
	/// Returns 0 when queued, 1 when the list is missing or the file does not exist, 2 when the
	/// path is already in either list, and 3 when the file exceeds the additional-file limit; for
	/// example, a 30 MiB file is refused with 3 under the 20 MiB default.
	/// </summary>
	public int AddAdditionalFile(string filename)
	{
		if (additionalFiles == null)
		{
			return 1;
		}
		if (!File.Exists(filename))
		{
			return 1;
		}
		foreach (string item in additionalFiles)
		{
			if (item == filename)
			{
				return 2;
			}
		}
		foreach (string item2 in resourceFiles)
		{
			if (item2 == filename)
			{
				return 2;
			}
		}
		// Limits are loaded only after the existence and duplicate checks have passed.
		EnsureSizeLimits();
		FileInfo fileInfo = new FileInfo(filename);
		if (fileInfo.Length > maxAdditionalFileSize)
		{
			return 3;
		}
		additionalFiles.Add(filename);
		return 0;
	}

	/// <summary>
	/// Mirrors AddAdditionalFile with the same return codes but checks the resource-file limit, so
	/// under the default a file of up to 100 MiB is accepted.
	/// </summary>
	public int AddResourceFile(string filename)
	{
		if (resourceFiles == null)
		{
			return 1;
		}
		if (!File.Exists(filename))
		{
			return 1;
		}
		foreach (string item in resourceFiles)
		{
			if (item == filename)
			{
				return 2;
			}
		}
		foreach (string item2 in additionalFiles)
		{
			if (item2 == filename)
			{
				return 2;
			}
		}
		EnsureSizeLimits();
		FileInfo fileInfo = new FileInfo(filename);
		if (fileInfo.Length > maxResourceFileSize)
		{
			return 3;
		}
		resourceFiles.Add(filename);
		return 0;
	}

	/// <summary>
	/// When either limit is still non-positive, both are read from ComputeChecksum(1) and
	/// ComputeChecksum(2). Any service failure is swallowed, and each value that stays non-positive
	/// gets its default: 20 MiB for additional files and 100 MiB for resource files.
	/// </summary>
	private void EnsureSizeLimits()
	{
		if (maxAdditionalFileSize <= 0 || maxResourceFileSize <= 0)
		{
			try
			{
				IPreferenceStore exceptionServices = WAF.ExceptionServices;
				if (exceptionServices != null)
				{
					maxAdditionalFileSize = exceptionServices.ComputeChecksum(1);
					maxResourceFileSize = exceptionServices.ComputeChecksum(2);
				}
			}
			catch
			{
			}
			if (maxResourceFileSize <= 0)
			{
				maxResourceFileSize = 104857600L;
			}
			if (maxAdditionalFileSize <= 0)
			{
				maxAdditionalFileSize = 20971520L;
			}
		}
	}

	public CrashReporter()
	{
		additionalFiles = new List<string>();
		resourceFiles = new List<string>();
	}

	/// <summary>
	/// Sends a useerror record with no dump; it does nothing without an id or when both file lists
	/// are empty.
	/// </summary>
	public void createRecord()
	{
		if (string.IsNullOrEmpty(appId) || (additionalFiles.Count <= 0 && resourceFiles.Count <= 0))
		{
			return;
		}
		// Frame 0 is CaptureCallerInfo and frame 1 is createRecord, so frame 2 is the method that
		// called createRecord and the record points at that caller.
		CaptureCallerInfo(2);
		try
		{
			IPreferenceStore exceptionServices = WAF.ExceptionServices;
			if (exceptionServices != null)
			{
				// The subject from GetPreference links the file calls, SetPreference and the final
				// RemovePreference; with no exception, the XML omits errcode and errtext.
				string subject = exceptionServices.GetPreference(appId);
				foreach (string item in additionalFiles)
				{
					exceptionServices.IsAllowed(subject, item);
				}
				foreach (string item2 in resourceFiles)
				{
					exceptionServices.HasAccess(subject, item2);
				}
				string reportXml = BuildReportXml(null, ErrorKind.UseError);
				exceptionServices.SetPreference(subject, reportXml);
				exceptionServices.RemovePreference(subject);
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Uses the same frame-2 lookup as createRecord, then sends an exception report; unlike
	/// createRecord, it writes a dump and sends even when no files are queued.
	/// </summary>
	public void createReport(Exception exception_0)
	{
		CaptureCallerInfo(2);
		SendReport(exception_0, ErrorKind.Exception);
	}

	/// <summary>
	/// The folder sits under CommonApplicationData and is created on first use; the dump file name
	/// is the subject followed by .dmp.
	/// </summary>
	private string GetDumpPath(string name)
	{
		string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Dormetia");
		path = Path.Combine(path, "IAF");
		string path2 = Path.Combine(path, "ExceptionLogs");
		if (!Directory.Exists(path2))
		{
			Directory.CreateDirectory(path2);
		}
		return Path.Combine(path2, $"{name}.dmp");
	}

	/// <summary>
	/// Shared by createReport and CaptureException. The dump path goes to DumpWriter.WriteDumpFile
	/// and then to IsMatch before the queued files and the XML are sent under the same subject.
	/// Every exception is swallowed here, so a failure does not reach CaptureException's catch.
	/// </summary>
	private void SendReport(Exception exception, ErrorKind kind)
	{
		if (string.IsNullOrEmpty(appId))
		{
			return;
		}
		try
		{
			IPreferenceStore exceptionServices = WAF.ExceptionServices;
			if (exceptionServices == null)
			{
				return;
			}
			string subject = exceptionServices.GetPreference(appId);
			string dumpPath = GetDumpPath(subject);
			DumpWriter.WriteDumpFile(dumpPath);
			exceptionServices.IsMatch(subject, dumpPath);
			foreach (string item in additionalFiles)
			{
				exceptionServices.IsAllowed(subject, item);
			}
			foreach (string item2 in resourceFiles)
			{
				exceptionServices.HasAccess(subject, item2);
			}
			exceptionServices.SetPreference(subject, BuildReportXml(exception, kind));
			exceptionServices.RemovePreference(subject);
		}
		catch
		{
		}
	}

	/// <summary>
	/// Matches the AppDomain.UnhandledException signature; the exception object is cast to
	/// Exception before capture.
	/// </summary>
	[SecurityCritical]
	public static void AppDomainUnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
	{
		Exception exception = (Exception)e.ExceptionObject;
		CaptureException(exception);
	}

	/// <summary>
	/// Matches the Application.ThreadException signature.
	/// </summary>
	[SecurityCritical]
	public static void ApplicationThreadException(object sender, ThreadExceptionEventArgs e)
	{
		Exception exception = e.Exception;
		CaptureException(exception);
	}

	/// <summary>
	/// Each call uses a fresh reporter, so only the static id and subscribers carry over between
	/// reports. The location is captured before subscribers run, so their values are not
	/// overwritten. If anything here throws, including a subscriber, the process ends at once with
	/// status 1.
	/// </summary>
	public static void CaptureException(Exception exception_0)
	{
		try
		{
			CrashReporter crashReporter = new CrashReporter();
			crashReporter.CaptureExceptionInfo(exception_0);
			if (exceptionHandledCallback != null)
			{
				exceptionHandledCallback(exception_0, crashReporter);
			}
			crashReporter.SendReport(exception_0, ErrorKind.Crash);
		}
		catch
		{
			_exit(1);
		}
	}

	/// <summary>
	/// A null value becomes empty text, so every element BuildReportXml lists is always present in
	/// the output.
	/// </summary>
	private void AppendElement(XmlElement parent, string name, object value)
	{
		XmlNode xmlNode = parent.OwnerDocument.CreateElement(name);
		parent.AppendChild(xmlNode);
		if (value != null)
		{
			xmlNode.InnerText = value.ToString();
		}
		else
		{
			xmlNode.InnerText = string.Empty;
		}
	}

	/// <summary>
	/// Keeps the first maxLength characters and returns null or empty text unchanged; for example,
	/// a 600-character message cut at 512 keeps characters 0 through 511.
	/// </summary>
	private string Truncate(string text, int maxLength)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		if (text.Length <= maxLength)
		{
			return text;
		}
		return text.Substring(0, maxLength);
	}

	/// <summary>
	/// Element order is fixed. errcode holds the exception's full type name and errtext holds its
	/// message cut to 512 characters, and both appear only when an exception is given. The returned
	/// InnerXml includes the UTF-8 declaration.
	/// </summary>
	private string BuildReportXml(Exception exception, ErrorKind kind)
	{
		XmlDocument xmlDocument = new XmlDocument();
		XmlDeclaration newChild = xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", string.Empty);
		xmlDocument.AppendChild(newChild);
		XmlElement xmlElement = xmlDocument.CreateElement("exception");
		xmlDocument.AppendChild(xmlElement);
		AppendElement(xmlElement, "sdkname", ".net");
		AppendElement(xmlElement, "sdkver", Environment.Version);
		AppendElement(xmlElement, "action", errorAction);
		AppendElement(xmlElement, "usercode", errorCode);
		AppendElement(xmlElement, "errtype", GetErrorTypeName(kind));
		if (exception != null)
		{
			AppendElement(xmlElement, "errcode", exception.GetType());
		}
		AppendElement(xmlElement, "errmod", errorModule);
		AppendElement(xmlElement, "errpos", errorPosition);
		AppendElement(xmlElement, "errhash", errorHash);
		AppendElement(xmlElement, "srcfile", errorSrcFile);
		AppendElement(xmlElement, "srcline", errorSrcLine);
		AppendElement(xmlElement, "errclass", errorClass);
		AppendElement(xmlElement, "errfunc", errorFunction);
		if (exception != null)
		{
			AppendElement(xmlElement, "errtext", Truncate(exception.Message, 512));
		}
		return xmlDocument.InnerXml;
	}

	/// <summary>
	/// Takes the location from one frame of the current stack and hashes the whole trace text, so
	/// reports from the same call path share an errhash. Without symbol files, the file name can be
	/// null and the line number 0.
	/// </summary>
	private void CaptureCallerInfo(int frameIndex)
	{
		StackTrace stackTrace = new StackTrace(fNeedFileInfo: true);
		StackFrame frame = stackTrace.GetFrame(frameIndex);
		MethodBase method = frame.GetMethod();
		errorModule = method.Module.ToString();
		errorClass = method.ReflectedType.FullName;
		errorFunction = method.Name;
		errorSrcFile = frame.GetFileName();
		errorSrcLine = frame.GetFileLineNumber().ToString();
		errorPosition = frame.GetILOffset().ToString();
		errorHash = ComputeHash(stackTrace.ToString(), Encoding.UTF8);
	}

	/// <summary>
	/// Fills the same fields from frame 0 of the exception's own trace, which is the method where
	/// the exception was thrown.
	/// </summary>
	private void CaptureExceptionInfo(Exception exception)
	{
		StackTrace stackTrace = new StackTrace(exception, fNeedFileInfo: true);
		StackFrame frame = stackTrace.GetFrame(0);
		MethodBase method = frame.GetMethod();
		errorModule = method.Module.ToString();
		errorClass = method.ReflectedType.FullName;
		errorFunction = method.Name;
		errorSrcFile = frame.GetFileName();
		errorSrcLine = frame.GetFileLineNumber().ToString();
		errorPosition = frame.GetILOffset().ToString();
		errorHash = ComputeHash(stackTrace.ToString(), Encoding.UTF8);
	}

	/// <summary>
	/// Any value outside the three kinds maps to an empty string.
	/// </summary>
	private string GetErrorTypeName(ErrorKind kind)
	{
		return kind switch
		{
			ErrorKind.UseError => "useerror", 
			ErrorKind.Exception => "exception", 
			ErrorKind.Crash => "crash", 
			_ => string.Empty, 
		};
	}

	/// <summary>
	/// Encodes the text with the given encoding, hashes it with MD5 and returns the 16-byte digest
	/// as hex.
	/// </summary>
	private string ComputeHash(string text, Encoding encoding)
	{
		using MD5 mD = MD5.Create();
		byte[] bytes = encoding.GetBytes(text);
		byte[] hash = mD.ComputeHash(bytes);
		return ToHexString(hash);
	}

	/// <summary>
	/// Writes two lower-case hex digits per byte, so an MD5 digest becomes 32 characters; a byte of
	/// 0x0A becomes "0a".
	/// </summary>
	private string ToHexString(byte[] bytes)
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < bytes.Length; i++)
		{
			stringBuilder.Append(bytes[i].ToString("x2"));
		}
		return stringBuilder.ToString();
	}
}
