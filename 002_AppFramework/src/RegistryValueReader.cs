/*
 * Wraps a RegistryKey behind the IRegistryKey interface for reading values with defaults, writing
 * typed values, deleting values and subtrees, and opening or creating subkeys. Opened or created
 * subkeys come back wrapped in a new instance around the child key. Reads turn conversion failures
 * into the caller's default instead of throwing. The object and string writes skip null values.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Globalization;
using System.IO;

public partial class RegistryValueReader : IRegistryKey
{
	/// <summary>
	/// Set by the constructor; every member reads or writes through it.
	/// </summary>
	private RegistryKey key;

	void IDisposable.Dispose()
	{
		this.__n8fe75325bec4635542e08669();
	}

	public RegistryValueReader(RegistryKey key)
	{
		this.key = key;
	}

	object IRegistryKey.imethod_2(string name, object defaultValue)
	{
		return this.key.GetValue(name, defaultValue);
	}

	string IRegistryKey.imethod_3(string name, string defaultValue)
	{
		try
		{
			// Convert.ToString turns null into "", so a missing value with a null default gives ""
			// rather than null.
			return Convert.ToString(this.key.GetValue(name, defaultValue));
		}
		catch (InvalidCastException)
		{
			return defaultValue;
		}
	}

	/// <summary>
	/// A string value such as "42" is parsed with the invariant culture; values with no integer
	/// conversion, e.g. binary data, text that is no number or a number beyond int, fall back to
	/// defaultValue.
	/// </summary>
	int IRegistryKey.imethod_4(string name, int defaultValue)
	{
		try
		{
			// For a missing value GetValue returns the boxed defaultValue, which converts back
			// unchanged.
			return Convert.ToInt32(this.key.GetValue(name, defaultValue), CultureInfo.InvariantCulture);
		}
		catch (InvalidCastException)
		{
			return defaultValue;
		}
		catch (FormatException)
		{
			return defaultValue;
		}
		catch (OverflowException)
		{
			return defaultValue;
		}
	}

	void IRegistryKey.imethod_5(string name, object value)
	{
		// A null value is skipped, so it never overwrites or removes an existing value.
		if (value != null)
		{
			this.key.SetValue(name, value);
		}
	}

	void IRegistryKey.imethod_7(string name, string value)
	{
		if (value != null)
		{
			this.key.SetValue(name, value);
		}
	}

	void IRegistryKey.imethod_6(string name, int value)
	{
		// SetValue stores an int as a DWORD value.
		this.key.SetValue(name, value);
	}

	void IRegistryKey.imethod_8(string name)
	{
		// DeleteValue without its throwOnMissingValue flag throws when no value has this name.
		this.key.DeleteValue(name);
	}

	void IRegistryKey.imethod_9(string subKeyName)
	{
		if (!string.IsNullOrEmpty(subKeyName))
		{
			this.key.DeleteSubKeyTree(subKeyName);
		}
	}

	bool IRegistryKey.imethod_10(string name)
	{
		try
		{
			// GetValueKind throws IOException for a missing value, reported as false; a kind of
			// Unknown also counts as absent.
			return this.key.GetValueKind(name) != RegistryValueKind.Unknown;
		}
		catch (IOException)
		{
			return false;
		}
	}

	IRegistryKey IRegistryKey.imethod_11(string subKeyName)
	{
		// Opens read-only; a missing subkey gives null instead of a wrapper.
		RegistryKey subKey = this.key.OpenSubKey(subKeyName, false);
		if (subKey != null)
		{
			return new RegistryValueReader(subKey);
		}
		return null;
	}

	IRegistryKey IRegistryKey.imethod_12(string subKeyName)
	{
		// CreateSubKey opens the subkey writable, creating it first if it doesn't exist.
		RegistryKey subKey = this.key.CreateSubKey(subKeyName);
		if (subKey != null)
		{
			return new RegistryValueReader(subKey);
		}
		return null;
	}

	void IRegistryKey.imethod_13()
	{
		this.key.Close();
	}

	public string KeyName
	{
		get
		{
			return this.key.Name;
		}
	}

	public object DefaultValue
	{
		get
		{
			// The empty name addresses the key's unnamed default value; null when it isn't set.
			return this.key.GetValue(string.Empty);
		}
	}

	string[] IRegistryKey.imethod_14()
	{
		return this.key.GetSubKeyNames();
	}

	IEnumerable IRegistryKey.imethod_15
	{
		get
		{
			return null;
		}
	}
}
