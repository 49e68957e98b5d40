/*
 * Serializable on/off switch where Off is 0, so it is also the default.
 */
using System;

[Serializable]
public enum ToggleMode
{
    Off,
    On
}
