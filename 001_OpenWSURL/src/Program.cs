using System.Runtime.InteropServices;

namespace OpenWSURL {
	class Program {
		/// <summary>
		/// LPTStr with CharSet.Unicode marshals the URL as a wide string, matching the W entry
		/// point.
		/// </summary>
		[DllImport("WSUtilities.dll", CharSet = CharSet.Unicode, EntryPoint = "WSOpenURLW")]
		static extern void WSOpenURLW([MarshalAs(UnmanagedType.LPTStr)] string strURL, int nOpenMode);

		static void Main(string[] args) {
			// With no argument there is nothing to open, so exit silently.
			if (args.Length < 1)
				return;

			// Any failure, including a missing DLL or entry point, is swallowed.
			try {
				// Only the first argument is used; extra arguments are ignored.
				WSOpenURLW(args[0], 0);
			}
			catch { }
		}
	}
}
