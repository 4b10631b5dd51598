// The engine's part for the game's map scene: builds what the scene holds as a scene load does
// (objects inactive, fields filled, private [SerializeField] ones too, then activated), fills the
// assets and the store's console, and calls what each button's OnClick calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GS;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MapScene
{
    /// <summary>
    /// Order matters: each shop's currency and price text arrays are built in this order, so text i
    /// sits under button i. The three pack names appear in both lists, each made under its own
    /// shop.
    /// </summary>
    static readonly string[] coinButtons = { "500Coins", "3000Coins", "6000Coins", "juniorpack", "masterpack", "sounspack" };
    static readonly string[] gemButtons = { "5Gems", "30Gems", "60Gems", "juniorpack", "masterpack", "sounspack" };

    /// <summary>
    /// Keys are SCREEN/BUTTON paths under Canvas, such as CoinShop/500Coins; a later Button call
    /// for the same key replaces the earlier action.
    /// </summary>
    readonly Dictionary<string, Action> onClick = new Dictionary<string, Action>();
    /// <summary>
    /// Exposes one parameter, isSound, starting at 0; Build hands it to Immortal's private
    /// _audioMixed, and the host reads it back.
    /// </summary>
    public readonly AudioMixer mixer = new AudioMixer("isSound");

    public static MapScene Build()
    {
        MapScene map = new MapScene();
        // The load runs only on the next frame and destroys every root that is not kept. One frame
        // (1/60 s rounds to one) is run here before the scene's objects are made; run later, the
        // load would destroy them.
        SceneManager.LoadScene(2);
        Engine.Run(1 / 60f);
        // The stub store reads these prices when a shop initializes, and only ids listed here are
        // available to buy. They are set before the roots are activated, so before any of the
        // scene's components run.
        StoreConsole.currency = "USD";
        foreach (var (id, price) in new[] { ("2500coins", 0.99m), ("4500coins", 1.99m), ("10000coins", 3.99m), ("kitchenpack", 4.99m),
            ("restaurantpack", 9.99m), ("megachefpack", 19.99m), ("beginnerpack", 2.99m), ("5gems", 0.49m), ("45gems", 2.49m),
            ("100gems", 4.49m), ("upgradelifes", 1.49m) })
        {
            StoreConsole.prices["com.cook.cookinggamesmay." + id] = price;
        }
        Resources.Add("Star/tran", new Sprite { name = "tran" });
        Resources.Add("Star/star-level", new Sprite { name = "star-level" });
        // Root makes it inactive first, so LoadingAnimation gets no Awake. Resources.Add then
        // takes the tree out of the scene list, and Load with Instantiate later gives back an
        // active clone.
        GameObject loading = Root("Loading");
        Add<LoadingAnimation>(loading, "Animlogo");
        Resources.Add("Loading", loading);
        Resources.Add("NoInternet", Root("NoInternet"));

        // Every root starts inactive, so components added below wait for Awake and OnEnable until
        // the activation at the end. That activation follows this order, so EventSystem.current
        // and SoundManager.instance are set before Immortal's and the Canvas's components wake.
        GameObject[] roots = { Root("EventSystem"), Root("SoundManager"), Root("Immortal"), Root("Canvas") };
        roots[0].AddComponent<EventSystem>();
        SoundManager sound = roots[1].AddComponent<SoundManager>();
        sound.audioSource = roots[1].AddComponent<AudioSource>();
        sound.buttonClick = new AudioClip { name = "button-click" };
        sound.buttonClosed = new AudioClip { name = "button-closed" };
        sound.buttonPlay = new AudioClip { name = "button-play" };
        sound.buyIAP = new AudioClip { name = "buy-iap" };
        Set(roots[2].AddComponent<Immortal>(), "_audioMixed", map.mixer);
        GameObject canvas = roots[3];

        IAPManager coinShop = Add<IAPManager>(canvas, "CoinShop");
        // Each name first becomes a button under CoinShop with a Currency text. The next line
        // finds that button by path to add its Price, so it must run after this one.
        coinShop.arrayCurrencyText = coinButtons.Select(b => Add<Text>(Add(coinShop.gameObject, b), "Currency")).ToArray();
        coinShop.arrayPriceText = coinButtons.Select(b => Add<Text>(Find("Canvas/CoinShop/" + b), "Price")).ToArray();
        // Buttons made above are reused, and only btnBuyStarterPack and Restore are added. A click
        // on CoinShop/500Coins calls buyIAPs("500Coins").
        map.Buttons("CoinShop", coinShop.buyIAPs, coinShop.RestorePurchases, coinButtons.Append("btnBuyStarterPack"));

        IAPManagerGem gemShop = Add<IAPManagerGem>(canvas, "GemShop");
        gemShop.arrayCurrencyText = gemButtons.Select(b => Add<Text>(Add(gemShop.gameObject, b), "Currency")).ToArray();
        gemShop.arrayPriceText = gemButtons.Select(b => Add<Text>(Find("Canvas/GemShop/" + b), "Price")).ToArray();
        map.Buttons("GemShop", gemShop.buyIAPs, gemShop.RestorePurchases, gemButtons.Append("btnBuyStarterPack"));

        IAPManagerBuyLife lifeShop = Add<IAPManagerBuyLife>(canvas, "LifeShop");
        lifeShop.lifePrice = Add<Text>(lifeShop.gameObject, "LifePrice");
        lifeShop.lifeCurrency = Add<Text>(lifeShop.gameObject, "LifeCurrency");
        lifeShop.numberLife = Add<Text>(lifeShop.gameObject, "NumberLife");
        lifeShop.startPackPrice = Add<Text>(lifeShop.gameObject, "StartPackPrice");
        lifeShop.buttonBuy = Add(lifeShop.gameObject, "ButtonBuy");
        map.Buttons("LifeShop", lifeShop.buyIAPs, lifeShop.RestorePurchases, new[] { "ButtonBuy", "btnBuyStarterPack" });

        IAPManagerStarterPack starterPack = Add<IAPManagerStarterPack>(canvas, "StarterPack");
        starterPack.startPackPrice = Add<Text>(starterPack.gameObject, "Price");
        // This shop's buy takes no name, so the click's name is dropped.
        map.Buttons("StarterPack", name => starterPack.buyIAPs(), starterPack.RestorePurchases, new[] { "btnBuyStarterPack" });

        LevelScreen level = Add<LevelScreen>(canvas, "LevelScreen");
        GameObject popup = level.gameObject;
        level.transform.localPosition = new Vector3(-1024, 0, 0);
        // These are private fields, written by reflection; the Wave objects hang under Canvas, not
        // LevelScreen.
        Set(level, "txtLevel", Add<Text>(popup, "TxtLevel"));
        Set(level, "loading", Add(popup, "LoadingPanel"));
        Set(level, "wave", Enumerable.Range(0, 3).Select(i => Add(canvas, "Wave" + i)).ToArray());
        level.blue = Add<Image>(popup, "Blue");
        level.buttonUpgrade = Add(popup, "Upgrade");
        level.lockUpgrade = Add(popup, "LockUpgrade");
        level.star = Enumerable.Range(0, 3).Select(i => Add<Image>(popup, "Star" + i).gameObject).ToArray();
        level._FBFunctions = Add<FBManager>(popup, "FBFunctions").gameObject;
        // Left inactive, so FBManager stays asleep after activation until something turns this
        // object on.
        level._FBFunctions.SetActive(false);
        level.btnFacebook = Add(popup, "Facebook");
        level.audio = popup.AddComponent<AudioSource>();
        level.highScores = Add(popup, "HighScores");
        map.Button("LevelScreen/Play", level.Play);
        map.Button("LevelScreen/Closed", level.Closed);
        map.Button("LevelScreen/AfterLoading", level.afterLoading);
        map.Button("LevelScreen/Facebook", level.LoginFBFunctions);

        // Canvas/Sound doesn't exist yet, so Button makes it with Mute and Unmute children.
        Immortal immortal = roots[2].GetComponent<Immortal>();
        map.Button("Sound/Mute", immortal.MuteSound);
        map.Button("Sound/Unmute", immortal.UnmuteSound);

        // C# evaluates the assignment's target first, so TutorialMap exists when Find runs. The
        // five steps start inactive.
        Add<TutorialMap>(canvas, "TutorialMap").steps = Enumerable.Range(0, 5).Select(i => Inactive(Add(Find("Canvas/TutorialMap"), "Step" + i))).ToArray();
        Add<TopBarMap>(canvas, "TopBarMap").txtHeart = Add<Text>(Find("Canvas/TopBarMap"), "Heart");
        ListOrder order = Add<ListOrder>(canvas, "ListOrder");
        order.Coins = Add(order.gameObject, "Coins");
        order.idFood = new[] { 1 };

        // Each root wakes its own components, then its children's, in array order; Start waits for
        // the next frame run.
        foreach (GameObject root in roots) root.SetActive(true);
        return map;
    }

    // What the click's button calls; null when it was clicked, else why not.
    public string Click(string click)
    {
        if (!onClick.TryGetValue(click, out Action action)) return "unknown click: " + click;
        GameObject button = Find("Canvas/" + click);
        // A button under a hidden screen is refused.
        if (!button || !button.activeInHierarchy) return "not on the screens now: " + click;
        // Selected first, as a real click leaves it, so the action can read it from
        // EventSystem.current, which is set at activation.
        EventSystem.current.SetSelectedGameObject(button);
        // Runs at once; anything it queues shows only after the host runs frames.
        action();
        return null;
    }

    public static string Path(GameObject g) => g.transform.parent == null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name;

    /// <summary>
    /// Scans every object in creation order and gives the first match, or null; prefabs taken out
    /// by Resources.Add are not found.
    /// </summary>
    public static GameObject Find(string path) => Engine.Objects.FirstOrDefault(g => Path(g) == path);

    void Buttons(string screen, Action<string> buyIAPs, Action restore, IEnumerable<string> names)
    {
        // Each lambda captures its own iteration's name.
        foreach (string name in names) Button(screen + "/" + name, () => buyIAPs(name));
        Button(screen + "/Restore", restore);
    }

    void Button(string click, Action action)
    {
        // click must be SCREEN/BUTTON; without a slash, part[1] throws.
        string[] part = click.Split('/');
        GameObject screen = Find("Canvas/" + part[0]) ?? Add(Find("Canvas"), part[0]);
        // An existing child is kept with its components.
        if (screen.transform.FindChild(part[1]) == null) Add(screen, part[1]);
        onClick[click] = action;
    }

    static GameObject Root(string name) => Inactive(new GameObject(name));

    static GameObject Inactive(GameObject g)
    {
        g.SetActive(false);
        return g;
    }

    static GameObject Add(GameObject parent, string name)
    {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent.transform);
        return g;
    }

    static T Add<T>(GameObject parent, string name) where T : Component, new() => Add(parent, name).AddComponent<T>();

    /// <summary>
    /// Only non-public instance fields are found, and a base class's private field is missed. A
    /// missing field makes GetField give null, so SetValue throws.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
