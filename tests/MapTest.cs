/*
 * Base class for the map tests. Its constructor resets the engine clock, saved preferences, the
 * Facebook and store stubs, and the static game settings, then sends console output to log. Tests
 * call Open to build the map and Click to press a button, and each call advances the engine by the
 * seconds given.
 */
using System;
using System.IO;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

// The scripts keep static instances: one test at a time, each from a clean state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class MapTest
{
    /// <summary>
    /// Collects everything written to Console from construction on, so tests can search it for
    /// store and purchase messages.
    /// </summary>
    protected readonly StringWriter log = new StringWriter();
    protected MapScene map;

    protected MapTest()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        FB.IsLoggedIn = false;
        FB.Calls.Clear();
        StoreConsole.ApprovePayments = false;
        StoreConsole.prices.Clear();
        GameSetting.Num_Levels = 1;
        LevelScreen.numberStar = 0;
        SettingSoundMusic.volumSound = 1f;
        Console.SetOut(log);
    }

    protected void Open(float seconds = 0.1f)
    {
        map = MapScene.Build();
        Engine.Run(seconds);
    }

    protected void Click(string click, float seconds = 0.1f)
    {
        // The click call must return null; otherwise the test fails before any time runs.
        Assert.Null(map.Click(click));
        Engine.Run(seconds);
    }

    /// <summary>
    /// Paths are given relative to the map's Canvas.
    /// </summary>
    protected static GameObject Find(string path) => MapScene.Find("Canvas/" + path);

    // A scene load destroys the map's canvas.
    protected static void AssertLoaded(int scene)
    {
        Assert.Null(MapScene.Find("Canvas"));
        Assert.Equal(scene, SceneManager.GetActiveScene().buildIndex);
    }
}
