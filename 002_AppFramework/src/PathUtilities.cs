using System;
using System.IO;
using System.Text;

/// <summary>
/// Path Compare Tools
/// </summary>
public static class PathUtilities
{
	/// <summary>
	/// 匹配路径。
	/// 适用于不规则路径，例如 左边路径不含结尾符 或者 右边路径不含结尾符
	/// 如果左右两边路径，相差一个结尾符。
	/// </summary>
	public static bool IsSamePathIgnoringTrailingSeparator(string path1, string path2)
	{
		// Null or empty on either side never matches, even when both are empty.
		if (!String.IsNullOrEmpty(path1) && !String.IsNullOrEmpty(path2))
		{
			// Only this first check ignores case; the trailing-separator checks below compare
			// case-sensitively under the current culture.
			if (String.Equals(path1, path2, StringComparison.CurrentCultureIgnoreCase))
			{
				return true;
			}
			// A difference of exactly one character is the only mismatch tolerated, e.g. "C:\a\"
			// (5) against "C:\a" (4) gives 1.
			var nLengthCompare = path1.Length - path2.Length;
			//左边路径较长，一个结尾符的情况
			if (nLengthCompare == 1)
			{
				// Only a backslash counts as the extra separator; a trailing '/' does not match.
				if (path1[path1.Length-1] == '\\')
				{
					// Compares path1's prefix of path2.Length characters with all of path2, so the
					// extra separator is left out.
					return String.Compare(path1, 0, path2, 0, path2.Length) == 0;
				}
			}
			else if(nLengthCompare == -1)
			{
				// Mirror of the case above, with path2 the longer one.
				if (path2[path2.Length - 1] == '\\')
				{
					return String.Compare(path1, 0, path2, 0, path1.Length) == 0;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns a path string created from parent, child subdirectory.  
	/// This method effectively concatenates path and subDir, but ensures that the returned path is correctly delineated by the operating system's path separator character.
	/// Path.Combine adds a single backslash between parent and child. Neither string can be null.
	/// </summary>
	/// <param name="parent">path of parent directory</param>
	/// <param name="child">child subdirectory to combine with parent path.</param>
	/// <returns>A path that is a combination of parent and child path strings.</returns>
	public static string CombinePaths(string parent, string child)
	{
		// Path.Combine returns child alone when child is rooted, so parent is dropped in that
		// case.
		return Path.Combine(parent, child);
	}

	/// <summary>
	///  Returns a path string created from parent, child1 and child2 subdirectory.  
	/// This method effectively concatenates path, subDir1 and subDir2, but ensures that the returned path is correctly delineated by the operating system's path separator character.
	/// Path.Combine adds a single backslash between each string. None of the strings can be null.
	/// </summary>
	/// <returns>A path that is a combination of parent, child1, and child2 path strings.</returns>
	public static string CombineThreePaths(string parent, string child1, string child2)
	{
		// Nested two-argument calls; any rooted later part discards everything before it.
		return Path.Combine(Path.Combine(parent, child1), child2);
	}

	/// <summary>
	/// Returns a path string created from parent, child1, child2 and child3 subdirectory.  
	/// This method effectively concatenates path, subDir1, subDir2 and subDir3, but ensures that the returned path is correctly delineated by the operating system's path separator character.
	/// Path.Combine adds a single backslash between each string. None of the strings can be null.
	/// </summary>
	/// <returns>A path that is a combination of parent, child1, child2, and child3 path strings.</returns>
	public static string CombineFourPaths(string parent, string child1, string child2, string child3)
	{
		return Path.Combine(Path.Combine(Path.Combine(parent, child1), child2), child3);
	}

	/// <summary>
	/// Returns a path string created from parent, child1, child2, child3 and child4 subdirectory.  
	/// This method effectively concatenates path, subDir1, subDir2, subDir3 and subDir4, but ensures that the returned path is correctly delineated by the operating system's path separator character.
	/// Path.Combine adds a single backslash between each string. None of the strings can be null.
	/// </summary>
	/// <returns>A path that is a combination of parent, child1, child2, child3, and child4 path strings.</returns>
	public static string CombineFivePaths(string parent, string child1, string child2, string child3, string child4)
	{
		return Path.Combine(Path.Combine(Path.Combine(Path.Combine(parent, child1), child2), child3), child4);
	}


	/// <summary>
	/// Determines whether one or more of the characters in the specified string is prohibited in file names.
	/// </summary>
	/// <param name="path">The string to test</param>
	/// <returns>False if the path does not contain any invalid characters; otherwise true</returns>
	public static bool HasInvalidFileNameChars(string path)
	{
		// Null counts as invalid, so callers can reject it with the same check.
		if (path == null)
		{
			return true;
		}

		// Only file-name characters are checked, so a separator such as '\' makes a full path
		// count as invalid.
		return (path.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0);
	}

	/// <summary>
	/// Returns a string where all invalid file name characters (also used for path names) are removed or are repaced with the char_0 character.
	/// </summary>
	/// <param name="source">The string to search for prohibited file name characters</param>
	/// <param name="char_0">A character which is used instead of the invalid ones</param>
	/// <returns>A string where all invalid characters are replaced by char_0</returns>
	public static string ReplaceInvalidFileNameChars(string source, char char_0)
	{
		// Null yields an empty string rather than an exception.
		if (source == null)
		{
			return string.Empty;
		}

		StringBuilder buffer = new StringBuilder(source.Length);

		// Fetched once before the loop; the method returns a new array on each call.
		char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
		for (int i = 0; i < source.Length; i++)
		{
			char c = source[i];
			// Length is kept: each invalid character becomes exactly one char_0, none are removed.
			if (IsCharInArray(c, invalidFileNameChars))
			{
				buffer.Append(char_0);
			}
			else
			{
				buffer.Append(c);
			}
		}
		return buffer.ToString();
	}


	/// <summary>
	/// Returns a string where all invalid file name characters (also used for path names) are removed or are repaced with the space character ' '.
	/// </summary>
	/// <param name="sSource">The string to search for prohibited file name characters</param>
	/// <returns>A string where all invalid characters are replaced by ' '</returns>
	public static string SanitizeFileName(string sSource)
	{
		// Note that a name made only of invalid characters becomes all spaces.
		return ReplaceInvalidFileNameChars(sSource, ' ');
	}


	/// <summary>
	/// Returns a string where all invalid path characters are removed or are repaced with the specified character.
	/// </summary>
	/// <param name="sSource">The string to search and replace invalid path characters.</param>
	/// <param name="char_0">The character to replace prohibited characters.</param>
	/// <returns>A string where all invalid characters are replaced by specified character.</returns>
	public static string ReplaceInvalidPathChars(string sSource, char char_0)
	{
		if (sSource == null)
		{
			return string.Empty;
		}

		StringBuilder buffer = new StringBuilder(sSource.Length);

		// The path character set is smaller than the file-name set, so separators and ':' survive
		// here.
		char[] invalidPathChars = Path.GetInvalidPathChars();

		for (int i = 0; i < sSource.Length; i++)
		{
			char c = sSource[i];
			if (IsCharInArray(c, invalidPathChars))
			{
				buffer.Append(char_0);
			}
			else
			{
				buffer.Append(c);
			}
		}
			
		return buffer.ToString();
	}

	/// <summary>
	/// Test a char array if it contains a specified char
	/// </summary>
	/// <param name="c">char to test if array contains it</param>
	/// <param name="invalidChars">char array</param>
	/// <returns>true values only if array contains the char</returns>
	private static bool IsCharInArray(char c, char[] invalidChars)
	{
		// Linear scan; the invalid-character arrays are short.
		foreach (char ch in invalidChars)
		{
			if (c == ch)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Creates a unique temporary file
	/// </summary>
	/// <param name="sPath">directory for the temporary file, by default windows temp folder</param>
	/// <param name="sExtension">extension for the temporary file</param>
	/// <param name="sPrefix">first lacters of the temporary file</param>
	/// <returns>Full path of the temporary file</returns>
	public static string CreateUniqueTempFile(string sPrefix, string sExtension, string sPath)
	{
		string temp_file = string.Empty;
		// test the path
		if (String.IsNullOrEmpty(sPath))
		{
			// An empty or null directory falls back to the user temp folder.
			sPath = Path.GetTempPath();
		}
		// Missing directories, including intermediate ones, are created first.
		if (!Directory.Exists(sPath))
		{
			Directory.CreateDirectory(sPath);
		}

		// create randomized filename
		temp_file = sPrefix + Guid.NewGuid();
		// Null sExtension strips any extension; an extension without a leading dot gets one added.
		temp_file = Path.ChangeExtension(temp_file, sExtension);
		// create whole qualified filename
		temp_file = Path.Combine(sPath, temp_file);
		// create the file physically cause we are pessimistic
		using (FileStream fs = new FileInfo(temp_file).Create())
		{
			// Creating the file reserves the name so a later caller with the same name sees it
			// exists; any existing file would be truncated.
			fs.Close();
		}
		// return filename

	    return temp_file;
	}
}
