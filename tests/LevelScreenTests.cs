/*
 * Tests for the level popup on the map. Each test sets static game settings, star count, sound
 * volume or saved preferences, builds the map through Open, and advances the engine clock. It then
 * checks the popup's title, volume, star sprites and buttons, the kitchen values copied from saved
 * upgrades, the Facebook score post, or the scene loaded after a button is pressed.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelScreenTests : MapTest
{
    /// <summary>
    /// Reads the sprite name on the star image at the given index, so it only works after Open has
    /// created LevelScreen.instance.
    /// </summary>
    static string Sprite(int star) => LevelScreen.instance.star[star].GetComponent<Image>().sprite.name;

    [Fact]
    public void OpensWithTheLevelVolumeAndStars()
    {
        GameSetting.Num_Levels = 7;
        SettingSoundMusic.volumSound = 0.5f;
        LevelScreen.numberStar = 2;
        Open(2);
        Assert.Equal("LEVEL 7", Find("LevelScreen/TxtLevel").GetComponent<Text>().text);
        Assert.Equal(0.5f, LevelScreen.instance.audio.volume);
        // With numberStar at 2, the first two stars show the filled sprite and the third shows the
        // empty one.
        Assert.Equal(new[] { "star-level", "star-level", "tran" }, new[] { Sprite(0), Sprite(1), Sprite(2) });
        // Full star scale and x position 0 after two seconds mean the popup's opening animation
        // has finished.
        Assert.Equal(1f, LevelScreen.instance.star[0].transform.localScale.x);
        Assert.Equal(0f, LevelScreen.instance.transform.localPosition.x);
        Assert.False(LevelScreen.instance.buttonUpgrade.activeSelf);
        Assert.True(LevelScreen.instance.btnFacebook.activeSelf);
        Assert.False(LevelScreen.instance.highScores.activeSelf);
    }

    [Fact]
    public void LevelFiveShowsTheUpgradeTutorialAndPlayWaits()
    {
        GameSetting.Num_Levels = 5;
        PlayerPrefs.SetInt("TutorialMap1", 1);
        Open(1);
        Assert.True(LevelScreen.instance.buttonUpgrade.activeSelf);
        Assert.True(TutorialMap.instance.steps[4].activeSelf);
        // Even four seconds after Play there is no loading clone and the map canvas still exists,
        // so at level 5 with TutorialMap1 saved, Play does not leave the map.
        Click("LevelScreen/Play", 4);
        Assert.Null(Find("Loading(Clone)"));
        Assert.NotNull(MapScene.Find("Canvas"));
    }

    [Theory]
    [InlineData(30, 2, 3, 4, 5)]
    [InlineData(31, 6, 7, 8, 9)]
    public void KitchenComesFromTheSavedUpgrades(int level, int roundPan, int burgerDish, int squarePan, int hotdogDish)
    {
        // Each of the eight keys gets its own value from 2 to 9, so the result shows which key fed
        // each setting: level 30 takes the plain keys (2, 3, 4, 5) and level 31 takes the Up keys
        // (6, 7, 8, 9).
        foreach (var (key, value) in new[] { ("Pan1", 2), ("Disk1", 3), ("Pan2", 4), ("Disk2", 5), ("Pan1Up", 6), ("Disk1Up", 7), ("Pan2Up", 8), ("Disk2Up", 9) })
        {
            PlayerPrefs.SetInt(key, value);
        }
        GameSetting.Num_Levels = level;
        Open();
        Assert.Equal((roundPan, burgerDish, squarePan, hotdogDish),
            (GameSetting.Round_Pan_Num, GameSetting.Dish_Bugger_Num, GameSetting.Square_Pan_Num, GameSetting.Dish_Hotdog_Num));
    }

    [Fact]
    public void LoggedInPlayerSeesHighScoresAndPostsTheScoreOnceSlidIn()
    {
        PlayerPrefs.SetInt("isLoginFB", 1);
        FB.IsLoggedIn = true;
        GameSetting.Num_Levels = 12;
        Open(0.3f);
        Assert.True(LevelScreen.instance.highScores.activeSelf);
        Assert.False(LevelScreen.instance.btnFacebook.activeSelf);
        // After 0.3 seconds the popup has not posted anything yet.
        Assert.Empty(FB.Calls);
        Engine.Run(0.5f);
        // Another 0.5 seconds gives exactly one POST to me/scores, and its score field equals
        // Num_Levels (12).
        var (query, method, form) = Assert.Single(FB.Calls);
        Assert.Equal(("me/scores", HttpMethod.POST, "12"), (query, method, form["score"]));
    }

    [Fact]
    public void ClosedShrinksThePopupAndPutsItAway()
    {
        Open(1);
        Click("LevelScreen/Closed", 0.15f);
        // At 0.15 seconds the scale is strictly between 0.01 and 0.99, so the popup is part way
        // through shrinking.
        Assert.InRange(LevelScreen.instance.transform.localScale.x, 0.01f, 0.99f);
        Engine.Run(0.3f);
        Assert.False(LevelScreen.instance.gameObject.activeSelf);
        // Once put away, the popup sits at x -1024 with its scale set back to 1, ready to open
        // again.
        Assert.Equal(-1024f, LevelScreen.instance.transform.localPosition.x);
        Assert.Equal(1f, LevelScreen.instance.transform.localScale.x);
    }

    [Theory]
    [InlineData(1, 3)]
    [InlineData(31, 6)]
    public void PlayShowsLoadingThenLoadsTheKitchen(int level, int scene)
    {
        GameSetting.Num_Levels = level;
        Open(1);
        Assert.True(TutorialMap.instance.steps[3].activeSelf);
        // Play needs a wait of 2.8 seconds before the loading animation shows; Wave0 is hidden and
        // the tutorial key has been written.
        Click("LevelScreen/Play", 2.8f);
        Assert.NotNull(Find("Loading(Clone)/Animlogo"));
        Assert.False(Find("Wave0").activeSelf);
        Assert.True(PlayerPrefs.HasKey("TutorialMap1"));
        Engine.Run(0.3f);
        // After 0.3 more seconds, level 1 loads scene 3 and level 31 loads scene 6.
        AssertLoaded(scene);
    }

    [Fact]
    public void AfterLoadingGoesBackToTheMap()
    {
        Open();
        // AfterLoading returns to scene 2.
        Click("LevelScreen/AfterLoading");
        AssertLoaded(2);
    }
}
