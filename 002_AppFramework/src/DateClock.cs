/*
 * Supplies the current time as a base time plus stopwatch elapsed time once started, otherwise the
 * system clock. Base 10:00 plus 90 seconds elapsed gives 10:01:30.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

public static class DateClock
{
	private static DateTime baseTime;

	private static Stopwatch stopwatch;

	public static void Start()
	{
		SetBaseTime(DateTime.Now);
	}

	/// <summary>
	/// Reset stops the stopwatch, so Start must follow to keep IsClockRunning true.
	/// </summary>
	public static void SetBaseTime(DateTime time)
	{
		if (stopwatch == null)
		{
			stopwatch = Stopwatch.StartNew();
		}
		else
		{
			stopwatch.Reset();
			stopwatch.Start();
		}
		baseTime = time;
	}

	[SpecialName]
	public static bool IsClockRunning()
	{
		if (stopwatch != null)
		{
			return stopwatch.IsRunning;
		}
		return false;
	}

	[SpecialName]
	public static DateTime CurrentTime()
	{
		if (IsClockRunning())
		{
			return baseTime.Add(stopwatch.Elapsed);
		}
		return DateTime.Now;
	}

	[SpecialName]
	public static DateTime CurrentUtcTime()
	{
		return CurrentTime().ToUniversalTime();
	}

	[SpecialName]
	public static DateTime Today()
	{
		return CurrentTime().Date;
	}
}
