/*
 * Result of IComRegistration.Resolve; Success is 0, Pending 1 and Failed 2.
 */
using System;
using System.Runtime.InteropServices;

[Serializable]
[ComVisible(false)]
public enum ResolveResult
{
    Success,
    Pending,
    Failed
}
