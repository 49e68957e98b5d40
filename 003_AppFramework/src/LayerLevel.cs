/// <summary>
/// Nine levels numbered 0 to 8; an unset field reads as Level0.
/// </summary>
public enum LayerLevel
{
    Level0,
    Level1,
    Level2,
    Level3,
    Level4,
    Level5,
    Level6,
    Level7,
    Level8
}
