using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Builds the game's one scene in code, as Unity would load it: registers the prefabs in
/// Resources, creates the objects, wires every inspector reference, then activates the roots.
/// </summary>
public static class SceneBuilder
{
    // Screens GameUI names; the builder adds any further GameObject field of GameUI.
    static readonly string[] ScreenNames = {
        "UIMainMenu", "UIStore", "UIMap", "UICharacter", "UIBoard", "UITrick", "UIVending", "UICurrency",
        "UIDeck", "UIPinata", "UIHelpPoints", "UIPurchase", "UISettings", "UIGameOver", "UIOther", "UISaveMe",
        "UIVideoAd", "UIRateUs", "UIGDPR", "UINotification", "UIBoostNotification" };

    // Objects the scripts open with GetComponent<UIDialogue>() (screens and sub-panels named by their fields).
    static readonly HashSet<string> DialogueObjects = new HashSet<string> {
        "UIHelpPoints", "UIPinata", "UIPurchase", "UIRateUs", "UISaveMe", "UIGDPR",
        "UISetName", "UIPerformanceBoost", "UISyncProgress", "UISpinWithCash" };

    // Fields the scripts fill at run time; the inspector leaves them empty.
    static readonly HashSet<string> RuntimeFields = new HashSet<string> { "GameBoard.rider", "GameBoard.pinata", "GameState.environment" };

    // References that sit inside another referenced panel rather than directly on their script's object.
    static readonly Dictionary<string, string> Holders = new Dictionary<string, string> {
        { "UIMainMenu.newsCountText", "newsCountHolder" },
        { "UIGameOver.buttonSpinNowText", "buttonSpinNow" },
        { "UIGameOver.heightUpgradeFill", "UIPerformanceBoost" }, { "UIGameOver.heightUpgradeSlot", "UIPerformanceBoost" },
        { "UIGameOver.accelerationUpgradeFill", "UIPerformanceBoost" }, { "UIGameOver.accelerationUpgradeSlot", "UIPerformanceBoost" },
        { "UIGameOver.techniqueTrainFill", "UIPerformanceBoost" }, { "UIGameOver.techniqueUpgradeSlot", "UIPerformanceBoost" },
        { "UIGameOver.coincentrationTrainFill", "UIPerformanceBoost" }, { "UIGameOver.coincentrationUpgradeSlot", "UIPerformanceBoost" },
        { "UIVideoAd.connectingFill", "UIConnecting" }, { "UIVideoAd.rewardedAdValueText", "UIPostAd" },
        { "UIVideoAd.postAdValueText", "UIPostAd" }, { "UIVideoAd.infoText", "UIPostAd" },
        { "UIVideoAd.rewardedDoubleAdValueText", "UIDoubleUpPostAd" }, { "UIVideoAd.infoDoubleText", "UIDoubleUpPostAd" },
        { "UISaveMe.gemsCountText", "saveMeGems" }, { "UISettings.targetedAdsToggle", "targetedAdsGroup" },
        { "UITrick.activateTrickToggle", "toggleButton" } };

    static readonly Dictionary<string, GameObject> screens = new Dictionary<string, GameObject>();
    static readonly Dictionary<Type, Component> singletons = new Dictionary<Type, Component>();
    static readonly HashSet<Component> wired = new HashSet<Component>();
    static Data catalogue;

    /// <summary>
    /// Resets the engine (which reloads PlayerPrefs from PlayerPrefs.path), registers the assets,
    /// builds and activates the scene and raises sceneLoaded. Returns the GameState object.
    /// </summary>
    public static GameObject Build()
    {
        Engine.Reset();
        screens.Clear(); singletons.Clear(); wired.Clear();
        catalogue = new Data();

        RegisterAssets();

        GameObject camera = Root("Main Camera");
        camera.tag = "MainCamera";
        Add(camera, typeof(Camera));

        GameObject state = Root("GameState");
        Add(state, typeof(GameState), typeof(SoundManager), typeof(TapjoyUnity.Internal.TapjoyUnityInit));
        GameObject board = Child(state, "GameBoard", typeof(GameBoard));

        GameObject canvas = Root("Canvas");
        Add(canvas, typeof(Canvas), typeof(GameUI));
        var names = ScreenNames.Concat(typeof(GameUI).GetFields(BindingFlags.Public | BindingFlags.Instance)
            .Where(f => f.FieldType == typeof(GameObject)).Select(f => f.Name)).Distinct();
        foreach (string name in names)
        {
            Type script = GameType(name);
            GameObject screen = script != null && typeof(Component).IsAssignableFrom(script) ? Child(canvas, name, script) : Child(canvas, name);
            if (DialogueObjects.Contains(name)) Add(screen, typeof(UIDialogue));
            screen.SetActive(false);
            screens[name] = screen;
        }

        // References to these components point at the one in the scene instead of a new child.
        foreach (Component c in new Component[] { camera.GetComponent<Camera>(), state.GetComponent<GameState>(),
            state.GetComponent<SoundManager>(), board.GetComponent<GameBoard>(), canvas.GetComponent<GameUI>() })
            singletons[c.GetType()] = c;
        foreach (KeyValuePair<string, GameObject> screen in screens)
            if (GameType(screen.Key) is Type script && screen.Value.GetComponent(script) is Component c)
                singletons[script] = c;

        GameObject props = BuildSpecials(board);
        WireAll();

        foreach (GameObject root in new[] { camera, state, canvas, props })
            root.SetActive(true);
        Engine.RaiseSceneLoaded();
        return state;
    }

    // The few references that a generic rule cannot guess: array sizes, the vending machine, widgets.
    static GameObject BuildSpecials(GameObject board)
    {
        UIVending vending = screens["UIVending"].GetComponent<UIVending>();
        GameObject machine = Child(vending.gameObject, "VendingMachine", typeof(Animator), typeof(VendingMachine), typeof(VendingParticles));
        machine.GetComponent<Animator>().runtimeAnimatorController = Controller("VendingMachineController", "EnterScene", "Idle", "Prize");
        vending.vendingMachine = machine;
        vending.anim = machine.GetComponent<Animator>();
        GameObject prize = Child(vending.gameObject, "UIPrizeDialogue", typeof(UIPrizeDialogue));
        prize.SetActive(false);
        vending.UIPrize = prize;

        screens["UIStore"].GetComponent<UIStore>().priceText = Elements<TextMeshProUGUI>(screens["UIStore"], "priceText", 8);
        screens["UITrick"].GetComponent<UITrick>().trickOffsets = new float[catalogue.tricks.Count];

        UIMap map = screens["UIMap"].GetComponent<UIMap>();
        map.planetModel = Child(map.gameObject, "planetModel");
        map.mapLocations = new GameObject[catalogue.locations.Count];
        for (int i = 0; i < map.mapLocations.Length; i++)
        {
            // One pin per location, spread round the globe at 20 degrees north.
            GameObject pin = Child(map.planetModel, "Pin " + catalogue.locations[i].name);
            float lon = i * 2f * Mathf.PI / map.mapLocations.Length, lat = 20f * Mathf.Deg2Rad;
            pin.transform.localPosition = new Vector3(Mathf.Cos(lat) * Mathf.Sin(lon), Mathf.Sin(lat), Mathf.Cos(lat) * Mathf.Cos(lon));
            map.mapLocations[i] = pin;
        }
        map.navigationSprites = new[] { Resources.Load<Sprite>("MapNavigation_off"), Resources.Load<Sprite>("MapNavigation_on") };

        UIGameOver over = screens["UIGameOver"].GetComponent<UIGameOver>();
        over.buttons = new[] { "buttonPlay", "buttonMainMenu", "buttonSpinNow", "buttonTrainNow", "buttonViewVideo", "performanceBoostButton" }
            .Select(n => (GameObject)Field(over, n) ?? Child(over.gameObject, n)).ToArray();
        GameObject overlay = Child(over.gameObject, "vendingTutorialOverlay");
        over.vendingTutorial = new[] { overlay, Child(over.gameObject, "vendingTutorialArrow") };
        // The tutorial's text sits on its overlay, so it hides with it; it starts hidden until it pops in.
        over.vendingTutorialText = Child(overlay, "vendingTutorialText");
        over.vendingTutorialText.SetActive(false);

        // The banner text GameUI fills sits in UINotification's sliding panel.
        GameObject banner = (GameObject)Field(screens["UINotification"].GetComponent<UINotification>(), "notification");
        ((GameUI)singletons[typeof(GameUI)]).notificationText = Child(banner, "notificationText", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();

        // The rating dialogue pops in its main screen (UIRateUs.Init points it there again).
        UIRateUs rate = screens["UIRateUs"].GetComponent<UIRateUs>();
        rate.GetComponent<UIDialogue>().dialogue = (GameObject)Field(rate, "mainScreen");

        // One of each widget where the game has it.
        GameObject play = Child(screens["UIMainMenu"], "ButtonPlay", typeof(Image), typeof(Button), typeof(ButtonSquash), typeof(ButtonAddSfx));
        Child(play, "Label", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = "PLAY";
        Child(board, "PlayerLabel", typeof(TextMeshProUGUI), typeof(CameraFacingBillboard));
        GameObject props = Root("Props");
        Child(props, "BoardStandalone", typeof(MeshFilter), typeof(MeshRenderer), typeof(Rigidbody), typeof(BoxCollider), typeof(BoardStandalone));
        Child(props, "CharacterStandalone", typeof(Rigidbody), typeof(CapsuleCollider), typeof(CharacterStandalone));
        Child(props, "Bounce", typeof(Bounce));
        return props;
    }

    static void RegisterAssets()
    {
        string p = GameState.prefabsPath;
        foreach (string name in new[] { "BoardButton", "CharacterButton", "TrickButton", "MapButton" })
        {
            string n = name;
            Resources.Register(p + n, () => Prefab(n, go => Add(go, typeof(ShopButton))));
        }
        Resources.Register(p + "MapNavigationImage", () => Prefab("MapNavigationImage", go => Add(go, typeof(Image))));
        foreach (Data.Board b in catalogue.boards)
        {
            string n = b.prefab_name;
            Resources.Register(p + n, () => Prefab(n, go => {
                Add(go, typeof(MeshFilter), typeof(MeshRenderer), typeof(Rigidbody));
                go.GetComponent<MeshFilter>().mesh = new Mesh { name = n };
                go.GetComponent<MeshRenderer>().material = new Material { name = n };
            }));
        }
        foreach (Data.Character c in catalogue.characters)
        {
            string n = c.prefab_name;
            Resources.Register(p + n, () => Prefab(n, go => {
                Add(go, typeof(GameCharacter), typeof(Animator), typeof(CapsuleCollider), typeof(Rigidbody), typeof(SkinnedMeshRenderer));
                // The rider's body, whose material takes the rim light.
                go.GetComponent<SkinnedMeshRenderer>().sharedMaterial = new Material { name = n };
                go.GetComponent<Animator>().runtimeAnimatorController = Controller(n + "Controller", "Idle");
                GameCharacter character = go.GetComponent<GameCharacter>();
                GameObject boardMesh = AsGameObject(Field(character, "board")) ?? Child(go, "board");
                Add(boardMesh, typeof(MeshFilter), typeof(MeshRenderer));
            }));
        }
        foreach (Data.Location l in catalogue.locations)
        {
            string n = l.prefab_name;
            Resources.Register(p + n, () => Prefab(n, go => Add(go, typeof(AudioSource))));
        }
        Resources.Register(GameState.animationControllerPath + "TricksAnimatorController",
            Controller("TricksAnimatorController", catalogue.tricks.Select(t => t.icon_name).ToArray()));
    }

    // A prefab is built inactive and activated once complete, so its Awake sees it whole.
    static GameObject Prefab(string name, Action<GameObject> build)
    {
        GameObject go = Root(name);
        build(go);
        foreach (Component c in go.GetComponentsInChildren<MonoBehaviour>(true)) Wire(c);
        go.SetActive(true);
        return go;
    }

    static RuntimeAnimatorController Controller(string name, params string[] clips)
    {
        var controller = new RuntimeAnimatorController { name = name };
        controller.animationClips = clips.Select(c => new AnimationClip { name = c, length = 1.5f }).ToArray();
        return controller;
    }

    // Gives every unset reference of every game script in the scene a value, until nothing new appears.
    static void WireAll()
    {
        bool more = true;
        while (more)
        {
            more = false;
            foreach (GameObject root in Engine.RootObjects.ToArray())
                foreach (MonoBehaviour c in root.GetComponentsInChildren<MonoBehaviour>(true))
                    if (!wired.Contains(c)) { Wire(c); more = true; }
        }
    }

    /// <summary>Sets each unset public reference field of a game script.</summary>
    static void Wire(Component c)
    {
        wired.Add(c);
        foreach (FieldInfo f in Fields(c.GetType()))
            if (!RuntimeFields.Contains(f.DeclaringType.Name + "." + f.Name)) Field(c, f.Name);
    }

    static IEnumerable<FieldInfo> Fields(Type t)
    {
        for (; t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly)
                    yield return f;
    }

    // Returns the field's value, creating it first when it is an unset reference.
    static object Field(Component c, string name)
    {
        FieldInfo f = Fields(c.GetType()).FirstOrDefault(x => x.Name == name);
        if (f == null) return null;
        object value = f.GetValue(c);
        Type t = f.FieldType;
        if (t.IsArray && value == null && IsReference(t.GetElementType()))
            value = Array.CreateInstance(t.GetElementType(), 0);
        else if (IsReference(t) && (value == null || (value is UnityEngine.Object o && o == null)))
            value = MakeReference(t, name, Holders.TryGetValue(f.DeclaringType.Name + "." + name, out string holder) ? AsGameObject(Field(c, holder)) : c.gameObject);
        else return value;
        if (value != null) f.SetValue(c, value);
        return value;
    }

    static bool IsReference(Type t) => typeof(UnityEngine.Object).IsAssignableFrom(t);

    static object MakeReference(Type t, string name, GameObject owner)
    {
        if (t == typeof(GameObject))
        {
            if (screens.TryGetValue(name, out GameObject screen)) return screen;
            GameObject go = Child(owner, name);
            if (name == "background") Add(go, typeof(Image));
            // Dialogues start hidden.
            if (DialogueObjects.Contains(name))
            {
                Add(go, typeof(UIDialogue));
                go.SetActive(false);
            }
            return go;
        }
        if (typeof(Transform).IsAssignableFrom(t)) return Child(owner, name).transform;
        if (typeof(Component).IsAssignableFrom(t))
        {
            Type concrete = t == typeof(Renderer) ? typeof(MeshRenderer) : t == typeof(Collider) ? typeof(BoxCollider) : t;
            if (concrete.IsAbstract) return null;
            if (singletons.TryGetValue(concrete, out Component single)) return single;
            return Child(owner, name, concrete).GetComponent(concrete);
        }
        if (t == typeof(Sprite)) return Resources.Load<Sprite>(name);
        if (t.GetConstructor(Type.EmptyTypes) != null)
        {
            var asset = (UnityEngine.Object)Activator.CreateInstance(t);
            asset.name = name;
            return asset;
        }
        return null;
    }

    static T[] Elements<T>(GameObject owner, string name, int count) where T : Component
        => Enumerable.Range(0, count).Select(i => Child(owner, name + i, typeof(T)).GetComponent<T>()).ToArray();

    static GameObject AsGameObject(object o) => o as GameObject ?? (o as Component)?.gameObject;

    static GameObject Root(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    // Parented before its components are added, so nothing wakes under an inactive parent.
    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        Add(go, components);
        return go;
    }

    static Component[] Add(GameObject go, params Type[] components)
        => components.Select(t => go.GetComponent(t) ?? go.AddComponent(t)).ToArray();

    /// <summary>A type of the game's assembly (or its plugins) by simple or full name.</summary>
    public static Type GameType(string name)
        => typeof(GameState).Assembly.GetTypes().FirstOrDefault(t => t.FullName == name)
        ?? typeof(GameState).Assembly.GetTypes().FirstOrDefault(t => t.Name == name);

    /// <summary>Every object of the scene, active or not, in hierarchy order.</summary>
    public static IEnumerable<GameObject> All()
    {
        foreach (GameObject root in Engine.RootObjects.ToArray())
            foreach (GameObject go in All(root)) yield return go;
    }

    static IEnumerable<GameObject> All(GameObject go)
    {
        if (go == null) yield break;
        yield return go;
        for (int i = 0; i < go.transform.childCount; i++)
            foreach (GameObject child in All(go.transform.GetChild(i).gameObject)) yield return child;
    }

    /// <summary>The first object of that name in hierarchy order, active or not; null if none.</summary>
    public static GameObject Find(string name) => All().FirstOrDefault(go => go.name == name);
}
