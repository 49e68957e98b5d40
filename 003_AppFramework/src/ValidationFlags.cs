/*
 * Flag values where Strict is 3, the same as Required | Optional, so a Strict test also matches
 * both bits set together.
 */
using System;

[Flags]
public enum ValidationFlags
{
    None,
    Required,
    Optional,
    Strict
}
