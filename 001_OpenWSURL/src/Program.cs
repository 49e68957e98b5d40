using System.Runtime.InteropServices;

namespace OpenWSURL {
	class Program {
		/// <summary>
		/// LPWStr marshals the URL as a wide (UTF-16) string, matching the W entry point; Mono
		/// marshals LPTStr as UTF-8 outside Windows.
		/// </summary>
		[DllImport("WSUtilities.dll", CharSet = CharSet.Unicode, EntryPoint = "WSOpenURLW")]
		static extern void WSOpenURLW([MarshalAs(UnmanagedType.LPWStr)] string strURL, int nOpenMode);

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
