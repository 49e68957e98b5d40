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
		RegistryKey existing = null;
		if (!string.IsNullOrEmpty(subKeyName) && (force || (existing = parentKey.OpenSubKey(subKeyName)) != null))
		{
			// The key opened for the check is closed before its tree is deleted.
			if (existing != null)
				existing.Close();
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
