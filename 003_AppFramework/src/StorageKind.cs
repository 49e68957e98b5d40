/*
 * Storage kinds Local, Remote and Cloud, valued 0 to 2 and visible to COM clients.
 */
using System.Runtime.InteropServices;

[ComVisible(true)]
public enum StorageKind
{
    Local,
    Remote,
    Cloud
}
