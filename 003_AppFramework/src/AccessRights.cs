/*
 * Defines combinable access bits; None (0) means no right is set, and Read | Write gives 3.
 */
using System;

[Flags]
internal enum AccessRights : uint
{
    None = 0u,
    Read = 1u,
    Write = 2u,
    Execute = 4u,
    Delete = 8u
}
