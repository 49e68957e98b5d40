/*
 * Dual COM interface exposing document details as SpecialName accessor methods. Comment, Owner and
 * Location each pair a void setter with a string getter of the same name. Slots follow declaration
 * order, so moving or inserting a member shifts every later call to the wrong native slot.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("F1779F1C-3D67-4CD6-BF3E-A39E469E599B")]
public interface IDocumentInfo
{
    [SpecialName]
    bool IsTokenValid();

    [SpecialName]
    string Path();

    [SpecialName]
    string GetUserName();

    [SpecialName]
    string Label();

    [SpecialName]
    string Description();

    [SpecialName]
    void Comment(string value);

    [SpecialName]
    string Comment();

    [SpecialName]
    void Owner(string value);

    [SpecialName]
    string Owner();

    [SpecialName]
    void Location(string value);

    [SpecialName]
    string Location();

    [SpecialName]
    DateTime CreatedAt();

    [SpecialName]
    string Author();

    [SpecialName]
    string Category();

    [SpecialName]
    bool IsBlacklisted();

    [SpecialName]
    bool IsReadOnly();
}
