/// <summary>
/// Holds one shared sound volume, starting at 1.
/// </summary>
public static class SettingSoundMusic
{
    public static float volumSound = 1f;
}
