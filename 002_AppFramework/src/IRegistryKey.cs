using System;
using System.Collections;

/// <summary>
/// A registry key: read with defaults, write, delete, and open or create subkeys.
/// </summary>
public interface IRegistryKey : IDisposable
{
	object imethod_2(string name, object defaultValue);

	string imethod_3(string name, string defaultValue);

	int imethod_4(string name, int defaultValue);

	void imethod_5(string name, object value);

	void imethod_6(string name, int value);

	void imethod_7(string name, string value);

	void imethod_8(string name);

	void imethod_9(string subKeyName);

	bool imethod_10(string name);

	IRegistryKey imethod_11(string subKeyName);

	IRegistryKey imethod_12(string subKeyName);

	void imethod_13();

	string[] imethod_14();

	IEnumerable imethod_15 { get; }
}
