using System;
using System.Diagnostics;

public enum LogLevel
{
	Info,
	Error,
}

/// <summary>
/// The framework's log: every entry goes to the trace listeners with its level.
/// </summary>
public static class Logger
{
	public static void Write(string message, LogLevel level)
	{
		Trace.WriteLine(string.Format("{0:u} [{1}] {2}", DateClock.CurrentTime(), level, message));
	}

	public static void WriteLine(string message, Exception exception)
	{
		Write(message + exception, LogLevel.Info);
	}

	public static void Error(string message, Exception exception)
	{
		Write(message + exception, LogLevel.Error);
	}

	public static void LogException(Exception exception)
	{
		Write(exception.ToString(), LogLevel.Error);
	}
}
