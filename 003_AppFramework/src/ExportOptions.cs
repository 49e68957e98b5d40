/*
 * Defines single-bit export options that can be combined; their bit values do not follow
 * declaration order, so Option12 is 32768 while Option13 is 16384.
 */
using System;

[Flags]
public enum ExportOptions : uint
{
    Option1 = 1u,
    Option2 = 2u,
    Option3 = 4u,
    Option4 = 8u,
    Option5 = 16u,
    Option6 = 32u,
    Option7 = 64u,
    Option8 = 128u,
    Option9 = 256u,
    Option10 = 512u,
    Option11 = 8192u,
    Option12 = 32768u,
    Option13 = 16384u,
    Option14 = 65536u,
    Option15 = 131072u
}
