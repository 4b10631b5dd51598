// The start: builds the map scene, runs it a few seconds and prints what the screens show; then
// each argument is one click, SCREEN/BUTTON, after which the changes on the screens are printed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

MapScene map = MapScene.Build();
Engine.Run(3);
Dictionary<string, string> shown = Screens();
Console.WriteLine("== The map");
foreach (var (what, value) in shown.Where(s => s.Value != "" && s.Value != "(hidden)"))
{
    Console.WriteLine(what + ": " + value);
}
foreach (string click in args)
{
    Console.WriteLine("== " + click);
    string refused = map.Click(click);
    if (refused != null)
    {
        Console.WriteLine(refused);
        continue;
    }
    Engine.Run(4);
    Dictionary<string, string> now = Screens();
    List<string> changed = shown.Keys.Union(now.Keys).Where(k => shown.GetValueOrDefault(k) != now.GetValueOrDefault(k)).ToList();
    foreach (string what in changed.Where(k => !changed.Contains(k.Substring(0, Math.Max(0, k.LastIndexOf('/'))))))
    {
        Console.WriteLine(what + ": " + shown.GetValueOrDefault(what, "(none)") + " -> " + now.GetValueOrDefault(what, "(gone)"));
    }
    shown = now;
}

// What the screens show: each object's text or sprite, "(hidden)" for the topmost hidden one.
Dictionary<string, string> Screens()
{
    Dictionary<string, string> screens = new Dictionary<string, string>();
    foreach (GameObject g in Engine.Objects.Where(g => g.name != "~LeanTween"))
    {
        if (!g.activeInHierarchy && g.transform.parent != null && !g.transform.parent.gameObject.activeInHierarchy) continue;
        string shows = g.GetComponent<Text>()?.text ?? g.GetComponent<Image>()?.sprite?.name ?? "";
        screens[MapScene.Path(g)] = g.activeInHierarchy ? shows : "(hidden)";
    }
    screens["scene"] = SceneManager.GetActiveScene().buildIndex.ToString();
    screens["sound volume (dB)"] = map.mixer.GetFloat("isSound", out float volume) ? volume.ToString() : "";
    screens["coins"] = PlayerPrefs.GetInt("Coin").ToString();
    screens["gems"] = PlayerPrefs.GetInt("Gem").ToString();
    screens["hearts"] = PlayerPrefs.GetInt("Heart").ToString();
    return screens;
}
