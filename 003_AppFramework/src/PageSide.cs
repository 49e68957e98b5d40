/// <summary>
/// Left is 1 and Right is 2; the default value 0 names no side.
/// </summary>
internal enum PageSide
{
    Left = 1,
    Right
}
