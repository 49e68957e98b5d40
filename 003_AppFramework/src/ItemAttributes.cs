/*
 * Defines single-bit item attributes that can be combined, plus two preset masks.
 */
using System;

[Flags]
internal enum ItemAttributes : uint
{
    Read = 1u,
    Write = 2u,
    Execute = 4u,
    Hidden = 8u,
    Directory = 16u,
    Archive = 32u,
    Compressed = 64u,
    Encrypted = 128u,
    Temporary = 256u,
    Sparse = 512u,
    Offline = 1024u,
    Indexed = 2048u,
    Reparse = 4096u,
    Device = 8192u,
    Normal = 16384u,
    Sealed = 32768u,
    Locked = 65536u,
    Pinned = 131072u,
    Shared = 262144u,
    Exclusive = 524288u,
    /// <summary>
    /// DefaultMask 21 is 1 + 4 + 16, which is Read | Execute | Directory; FullMask 23 adds Write
    /// (2).
    /// </summary>
    DefaultMask = 21u,
    FullMask = 23u
}
