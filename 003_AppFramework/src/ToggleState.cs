/// <summary>
/// Internal on/off pair where Off is 0, so it is also the default.
/// </summary>
internal enum ToggleState
{
    Off,
    On
}
