/*
 * Declares a COM settings store with a read-write server address, user name and password, plus two
 * boolean options.
 */
using System.Runtime.InteropServices;

[ComImport]
[Guid("F8E115A1-58EB-482C-92E1-C08F9B9406C1")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface ISettingsStore
{
	string ServerAddress { get; set; }

	string UserName { get; set; }

	string Password { get; set; }

	bool RememberMe { get; set; }

	bool AutoUpdate { get; set; }
}
