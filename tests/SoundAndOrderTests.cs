/*
 * Checks two things: Immortal's mute and unmute of the mixer's isSound parameter, which outlives a
 * scene load, and ListOrder clearing checkCus whenever it is enabled again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SoundAndOrderTests : MapTest
{
    /// <summary>
    /// Returns NaN when the mixer lacks the parameter, so that case fails every equality check.
    /// </summary>
    float Sound() => map.mixer.GetFloat("isSound", out float value) ? value : float.NaN;

    [Fact]
    public void ImmortalMutesUnmutesAndOutlivesASceneLoad()
    {
        Open();
        Click("Sound/Mute");
        Assert.Equal(-80f, Sound());
        Click("Sound/Unmute");
        Assert.Equal(0f, Sound());
        // After MuteSound, turning the object off and back on brings the sound to 0 again.
        Immortal.instance.MuteSound();
        Immortal.instance.gameObject.SetActive(false);
        Immortal.instance.gameObject.SetActive(true);
        Assert.Equal(0f, Sound());
        // Loading scene 3 destroys the map canvas, but Immortal.instance is still alive.
        SceneManager.LoadScene(3);
        Engine.Run(0.1f);
        Assert.Null(MapScene.Find("Canvas"));
        Assert.True(Immortal.instance);
    }

    [Fact]
    public void OrderEnabledAgainIsNotChecked()
    {
        Open();
        ListOrder.instance.checkCus = true;
        ListOrder.instance.gameObject.SetActive(false);
        ListOrder.instance.gameObject.SetActive(true);
        Assert.False(ListOrder.instance.checkCus);
    }
}
