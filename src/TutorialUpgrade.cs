/// <summary>
/// Holds one shared tutorial flag, false until set.
/// </summary>
public static class TutorialUpgrade
{
    public static bool isTutorial;
}
