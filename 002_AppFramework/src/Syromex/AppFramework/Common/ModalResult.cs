/*
 * COM-visible dialog outcome codes, numbered implicitly from None as zero upward.
 */
namespace Syromex.AppFramework.Common {
using System.Runtime.InteropServices;
	[ComVisible(true)]
public enum ModalResult {
    None,
    OK,
    Cancel,
    Abort,
    Retry,
    Ignore,
    Yes,
    No,
}
}
