using Microsoft.Win32;

[MarkerAttribute]
public static class RegistryCleanup
{
	/// <summary>
	/// Without force, a missing subkey is skipped. Every deletion error is swallowed, so callers
	/// cannot tell whether the tree was removed.
	/// </summary>
	[MarkerAttribute]
	public static void DeleteSubKeyTreeSafe(RegistryKey parentKey, string subKeyName, bool force)
	{
		if (!string.IsNullOrEmpty(subKeyName) && (force || parentKey.OpenSubKey(subKeyName) != null))
		{
			try
			{
				parentKey.DeleteSubKeyTree(subKeyName);
			}
			catch
			{
			}
		}
	}
}
