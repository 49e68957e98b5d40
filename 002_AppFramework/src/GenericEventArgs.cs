using System;
using System.ComponentModel;

/// <summary>
/// Completion-style event data with one item of data, such as a line of process output.
/// </summary>
public class GenericEventArgs : AsyncCompletedEventArgs
{
	private object data;

	public GenericEventArgs(Exception error, bool cancelled, object userState, object data)
		: base(error, cancelled, userState)
	{
		this.data = data;
	}

	public object Data
	{
		get { return data; }
	}
}
