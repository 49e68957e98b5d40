/// <summary>
/// Export formats numbered 1 to 14, so the default value 0 names no member.
/// </summary>
public enum ExportFormat
{
    Format1 = 1,
    Format2,
    Format3,
    Format4,
    Format5,
    Format6,
    Format7,
    Format8,
    Format9,
    Format10,
    Format11,
    Format12,
    Format13,
    Format14
}
