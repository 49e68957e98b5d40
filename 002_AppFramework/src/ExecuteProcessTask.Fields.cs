/*
 * State of ExecuteProcessTask: start info, wait option, process wait handle, event handler, two
 * ints and a flag.
 */
using System;
using System.Diagnostics;
using Syromex.AppFramework.Tasks;

public partial class ExecuteProcessTask {
	private int int_6;
	private ProcessStartInfo processStartInfo_0;
	private ExecuteWait executeWait_0;
	private bool bool_4;
	private int int_5;
	private ProcessWaitHandle gclass20_0;
	private EventHandler eventHandler_3;
}
