using Microsoft.Win32;

/// <summary>
/// The proxy the framework is set to use, from the registry key HKCU\Software\WafCX\Proxy (values
/// Mode, Host, Port, UserName, Password, Domain). Mode 1 is a manual proxy, mode 2 the logged-on
/// user's Internet settings, anything else none. Each value is read when asked for.
/// </summary>
internal class ProxySettingsProvider
{
	public const string KeyPath = AppConstants.RegistryPathWafCX + "\\Proxy";

	private static readonly ProxySettingsProvider instance = new ProxySettingsProvider();

	public static ProxySettingsProvider GetInstance()
	{
		return instance;
	}

	public int Mode { get { return (int)Read("Mode", 0); } }

	public string Host { get { return (string)Read("Host", string.Empty); } }

	public int Port { get { return (int)Read("Port", 0); } }

	public string UserName { get { return (string)Read("UserName", string.Empty); } }

	public string Password { get { return (string)Read("Password", string.Empty); } }

	public string Domain { get { return (string)Read("Domain", string.Empty); } }

	private static object Read(string name, object defaultValue)
	{
		using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath, false))
		{
			if (key == null)
			{
				return defaultValue;
			}
			using (IRegistryKey reader = new RegistryValueReader(key))
			{
				return defaultValue is int ? (object)reader.imethod_4(name, (int)defaultValue) : reader.imethod_3(name, (string)defaultValue);
			}
		}
	}
}
