/*
 * Builds in code the scene objects that the game's handlers expect the engine to load: a world map
 * with one theme per data theme, four popups, the play scene, and two prefabs handed to Resources.
 * Every root starts inactive and is wired field by field. Prefabs are then registered and switched
 * on, while scenes and popups stay off until shown. Buttons are tk2dUIItem components with a
 * BoxCollider that send a named method to a target, and the target here is always the popup or
 * scene root, so clicks reach the handler on that root. BuildWorld reads the theme list from
 * DataContainer data, so that data must be loadable first, and it returns a World holding what a
 * driver needs to click and inspect.
 */
using System.Reflection;
using UnityEngine;

// What the engine would load from the scene and prefab assets, built as plain objects.
public class World
{
    public WorldSceneHandler Map;
    public Camera Camera;
    public tk2dUIScrollableArea Scroll;
    public GameObject Character;
    public WorldMapTheme[] Themes;
    public PlayReadyPopupHandler Ready;
    /// <summary>
    /// The popup's buttons are kept here so a driver can click them directly instead of searching
    /// the hierarchy.
    /// </summary>
    public tk2dUIItem ReadyClose, ReadyPlay, ReadyHowToPlay;
    /// <summary>
    /// BuildWorld gives this same array to the ready popup's boosters field, so filling it also
    /// fills the popup's slots.
    /// </summary>
    public tk2dUIToggleButton[] Boosters = new tk2dUIToggleButton[3];
    public EpisodePurchasePopupHandler Purchase;
    public tk2dUIItem PurchaseClose, PurchaseOK, PurchaseUnlock;
    public EpisodeClearPopupHandler Clear;
    public tk2dUIItem ClearOK;
    public HowToPlayPopupHandler HowToPlay;
    public tk2dUIItem HowToPlayNext, HowToPlayOk, HowToPlayClose;
    public PlaySceneHandler Play;
    public GameManager GM;
}

// The engine's part. Blank placeholders stand where art would be: tk2d sprites only name their
// sprite; a theme background gets Resources' placeholder for missing art.
public static class GameHost
{
    /// <summary>
    /// SetParent with false keeps the local values of the new object's transform, so a fresh child
    /// starts at its parent's origin rather than at the world origin.
    /// </summary>
    public static GameObject Node(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Each component gets its own child object named name, so its transform can be moved on its
    /// own and found by name.
    /// </summary>
    public static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        return Node(name, parent).AddComponent<T>();
    }

    public static tk2dUIItem Button(string name, Transform parent, GameObject target, string method)
    {
        return Clickable(Node(name, parent), target, method);
    }

    /// <summary>
    /// The inner item gets no target or method; only the toggle is wired to send method to target
    /// when it changes.
    /// </summary>
    public static tk2dUIToggleButton Toggle(string name, Transform parent, GameObject target, string method)
    {
        tk2dUIToggleButton toggle = Button(name, parent, null, null).gameObject.AddComponent<tk2dUIToggleButton>();
        toggle.sendMessageTarget = target;
        toggle.SendMessageOnToggleMethodName = method;
        return toggle;
    }

    /// <summary>
    /// The text defaults to empty, and callers such as the mission widgets fill it later.
    /// </summary>
    public static tk2dTextMesh Text(string name, Transform parent, string text = "")
    {
        tk2dTextMesh mesh = Add<tk2dTextMesh>(name, parent);
        mesh.text = text;
        return mesh;
    }

    public static tk2dSprite Sprite(string name, Transform parent, string spriteName)
    {
        tk2dSprite sprite = Add<tk2dSprite>(name, parent);
        sprite.spriteName = spriteName;
        return sprite;
    }

    // A scene, popup or prefab root: built inactive, so Awake runs only once it is wired and shown.
    static GameObject Root(string name)
    {
        GameObject go = Node(name, null);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// The BoxCollider sits on the same object as the tk2dUIItem, giving the item a collider to be
    /// hit through.
    /// </summary>
    static tk2dUIItem Clickable(GameObject go, GameObject target, string method)
    {
        go.AddComponent<BoxCollider>();
        tk2dUIItem item = go.AddComponent<tk2dUIItem>();
        item.sendMessageTarget = target;
        item.SendMessageOnClickMethodName = method;
        return item;
    }

    /// <summary>
    /// Registration comes before activation, so Awake on the root runs only after the prefab is
    /// complete and known to Resources under its name.
    /// </summary>
    static void Prefab(GameObject root)
    {
        Resources.Supply(root.name, root);
        root.SetActive(true);
    }

    public static World BuildWorld()
    {
        World w = new World();
        // The number of themes sets the scroll length, the array sizes and how many theme sections
        // are stacked.
        Data.Theme[] themes = DataContainer<Data.Root>.Data.themes;
        int n = themes.Length;

        // Prefabs: a level on the map and the effect shown where the character arrives.
        GameObject lv = Root("Level");
        Transform l = lv.transform;
        // The level root is its own message target, so a click sends OnClick to the LevelItem on
        // that same object.
        Clickable(lv, lv, "OnClick");
        LevelItem item = lv.AddComponent<LevelItem>();
        item.bg = Sprite("Bg", l, "level_lock");
        item.numberText = Text("Number", l);
        item.emptyStars = Sprite("EmptyStars", l, "icon_star_empty").gameObject;
        for (int i = 0; i < 3; i++)
            item.stars[i] = Sprite("Star" + i, l, "icon_star");
        item.gate = Sprite("Gate", l, "gate").gameObject;
        item.signText = Text("Sign", item.gate.transform);
        item.jewelBox = Sprite("JewelBox", l, "jewelbox_close");
        Prefab(lv);
        // This is a second prefab, registered under its object name in the same way as the level
        // prefab.
        GameObject fx = Root("ConvertToSpecial_02");
        fx.AddComponent<ParticlePlayer>();
        Prefab(fx);

        // The world scene.
        GameObject ws = Root("WorldScene");
        Transform s = ws.transform;
        WorldSceneHandler map = w.Map = ws.AddComponent<WorldSceneHandler>();
        w.Camera = Add<Camera>("Camera", s);
        // With orthographic size 5 the camera shows half a height of 5 around y 7, that is y from
        // 2 to 12, from z -10.
        w.Camera.transform.localPosition = new Vector3(0, 7, -10);
        w.Camera.orthographicSize = 5;
        // cam is a non-public instance field set by reflection. If it is renamed, GetField returns
        // null and SetValue throws.
        typeof(WorldSceneHandler).GetField("cam", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(map, w.Camera);
        map.scroll = w.Scroll = Add<tk2dUIScrollableArea>("Scroll", s);
        Transform content = (w.Scroll.contentContainer = Node("Content", w.Scroll.transform)).transform;
        // Each theme section is 20 units tall. With three themes the content is 60 long, and 10 of
        // it shows at once.
        w.Scroll.ContentLength = 20 * n;
        w.Scroll.VisibleAreaLength = 10;
        // Scroll messages go to the scene root, where WorldSceneHandler lives.
        w.Scroll.SendMessageTarget = ws;
        map.worldMapThemes = w.Themes = new WorldMapTheme[n];
        map.themeClouds = new GameObject[n];
        for (int i = 0; i < n; i++)
        {
            WorldMapTheme t = w.Themes[i] = Add<WorldMapTheme>("Theme" + i, content);
            // Theme i is centred at y = 20i + 10, so theme 0 spans 0 to 20 and theme 1 spans 20 to
            // 40.
            t.transform.localPosition = new Vector3(0, i * 20 + 10, 0);
            SpriteRenderer bg = Add<SpriteRenderer>("Background", t.transform);
            // The 10 by 20 size matches one theme section and the visible width.
            bg.size = new Vector3(10, 20, 0);
            bg.sprite = Resources.Load<UnityEngine.Sprite>("WorldMap/theme" + i);
            t.bgGO = bg.gameObject;
            t.path = Add<BezierSpline>("Path", t.transform);
            // The four control points run from y -8 to y 8 in the theme's local space, so the path
            // stays inside its 20-unit section.
            t.path.points = new[] { new Vector3(0, -8, 0), new Vector3(3, -3, 0), new Vector3(-3, 3, 0), new Vector3(0, 8, 0) };
            t.levelContainer = Node("Levels", t.transform).transform;
            t.theme = themes[i];
            map.themeClouds[i] = Sprite("Cloud" + i, content, "cloud").gameObject;
            // Cloud i sits on the top edge of theme i, at y = 20i + 20. Its z of -1 places it
            // nearer the camera than the themes at z 0.
            map.themeClouds[i].transform.localPosition = new Vector3(0, i * 20 + 20, -1);
        }
        // The character is a child of the scrolled content, so it moves with the map rather than
        // with the camera.
        map.ME = w.Character = Sprite("ME", content, "character").gameObject;
        map.loadingLabel = Text("Loading", s, "Loading...").gameObject;
        // The loading label starts hidden.
        map.loadingLabel.SetActive(false);
        Root("WorldOverlay");

        // The ready popup.
        GameObject rp = Root("PlayReadyPopup");
        Transform r = rp.transform;
        PlayReadyPopupHandler ready = w.Ready = rp.AddComponent<PlayReadyPopupHandler>();
        ready.title = Text("Title", r);
        ready.bestScore = Add<TextMesh>("BestScore", r);
        ready.stars = new GameObject[3];
        ready.missions = new GameObject[3];
        ready.missionIcons = new tk2dSprite[3];
        ready.missionTexts = new tk2dTextMesh[3];
        // The popup shares the World's booster array, whose three entries the loop below fills.
        ready.boosters = w.Boosters;
        for (int i = 0; i < 3; i++)
        {
            ready.stars[i] = Sprite("Star" + i, r, "icon_star").gameObject;
            Transform m = (ready.missions[i] = Node("Mission" + i, r)).transform;
            ready.missionIcons[i] = Sprite("Icon", m, null);
            ready.missionTexts[i] = Text("Count", m);
            BoosterItem booster = Add<BoosterItem>("Booster" + i, r);
            // Slots 0, 1 and 2 map to the first three BOOSTER_TYPE values in declaration order.
            booster.type = (BOOSTER_TYPE)i;
            // Each toggle sits in a Slot child of its BoosterItem and reports OnToggleBooster to
            // the popup root.
            w.Boosters[i] = Toggle("Toggle", Node("Slot", booster.transform).transform, rp, "OnToggleBooster");
        }
        w.ReadyClose = Button("Close", r, rp, "OnClickClose");
        w.ReadyPlay = Button("Play", r, rp, "OnClickPlay");
        w.ReadyHowToPlay = Button("HowToPlay", r, rp, "OnClickHowToPlay");

        // The episode purchase popup.
        GameObject pp = Root("EpisodePurchasePopup");
        Transform pt = pp.transform;
        w.Purchase = pp.AddComponent<EpisodePurchasePopupHandler>();
        w.Purchase.requireCount = Text("RequireCount", pt);
        w.Purchase.requireStarCountText = Text("RequireStarCount", pt);
        w.PurchaseClose = Button("Close", pt, pp, "OnClickClose");
        w.PurchaseOK = Button("OK", pt, pp, "OnClickOK");
        w.PurchaseUnlock = Button("Unlock", pt, pp, "OnClickUnlock");

        // The episode clear popup.
        GameObject cp = Root("EpisodeClearPopup");
        Transform ct = cp.transform;
        w.Clear = cp.AddComponent<EpisodeClearPopupHandler>();
        w.Clear.description = Add<TextMesh>("Description", ct);
        w.Clear.rewardCoin = Text("RewardCoin", ct);
        w.ClearOK = Button("OK", ct, cp, "OnClickOK");

        // The how-to-play popup.
        GameObject hp = Root("HowToPlayPopup");
        Transform ht = hp.transform;
        w.HowToPlay = hp.AddComponent<HowToPlayPopupHandler>();
        w.HowToPlay.pages = new GameObject[3];
        for (int i = 0; i < 3; i++)
            w.HowToPlay.pages[i] = Sprite("Page" + i, ht, "howtoplay_0" + (i + 1)).gameObject;
        w.HowToPlayNext = Button("Next", ht, hp, "OnClickNext");
        w.HowToPlayOk = Button("Ok", ht, hp, "OnClickOk");
        w.HowToPlayClose = Button("Close", ht, hp, "OnClickClose");

        // The play scene.
        GameObject ps = Root("PlayScene");
        w.Play = ps.AddComponent<PlaySceneHandler>();
        // The handler and the GameManager share the play scene root, and the handler reaches the
        // manager through gm.
        w.Play.gm = w.GM = ps.AddComponent<GameManager>();
        // StartGame asserts that normalPiece is set; it fills every board with this definition.
        w.GM.normalPiece = Add<PieceDefinition>("NormalPiece", ps.transform);
        Missions(w.Play);
        return w;
    }

    // The mission widgets, laid off: the play scene switches on the one that the level calls for.
    public static void Missions(PlaySceneHandler play)
    {
        ScoreMission score = play.scoreMission = Add<ScoreMission>("ScoreMission", play.transform);
        score.textMesh = Text("Target", score.transform);
        PenguinMission penguin = play.penguinMission = Add<PenguinMission>("PenguinMission", play.transform);
        penguin.completeIcon = Add<tk2dSprite>("Complete", penguin.transform);
        penguin.textMesh = Text("Count", penguin.transform);
        // They are switched off after their fields are set, so they stay off when the scene
        // activates until the handler turns one on.
        score.gameObject.SetActive(false);
        penguin.gameObject.SetActive(false);
    }
}
