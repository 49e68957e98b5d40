/// <summary>
/// View settings valued as single bits above Enabled (1); without a Flags attribute, ToString
/// prints combined values as a number.
/// </summary>
internal enum ViewOptions
{
    None,
    Enabled,
    Hidden = 32,
    Locked = 64,
    Visible = 128,
    Highlighted = 256,
    Archived = 2048,
    ReadOnly = 2,
    Bordered = 4,
    Shadowed = 8,
    Pinned = 16,
    Expanded = 512,
    Collapsed = 1024,
    Selectable = 8192,
    Draggable = 4096
}
