/*
 * Builds the Menu, LevelEditor and Game scenes in code, and each builder creates and wires its
 * cameras, UI, panels and scripts. Small helpers make plain and UI objects, labels, buttons,
 * fields, panels, sprites and colliders. Prefabs makes an inactive root for a scene that holds the
 * level object templates and an ObjectContainer grouping them into categories and themes. Builders
 * assign templates, panels and buttons to the fields of the scene scripts and bind button
 * listeners to their methods. The static mobile flag and prefabRoot are shared between builders,
 * so PrefabRoot has to run before any Prefab call in a build.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

// The three scenes, built in code: what the engine's scene files would hold.
public static class Scenes
{
    /// <summary>
    /// Read only by BuildGame, which copies it to the game controller and shows the mobile controls
    /// when it is true.
    /// </summary>
    public static bool mobile;

    /// <summary>
    /// Level size in grid cells, 40 wide and 20 high, given to the editor, its grid sprite and
    /// collider, and to the loader.
    /// </summary>
    static readonly Vector2 gridSize = new Vector2(40, 20);

    // ---------- helpers ----------

    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        // SetParent with false keeps local values, so the position set next is relative to the
        // parent; with no parent it is a world position, such as the camera at z -10.
        GameObject go = new GameObject(name);
        if (parent)
            go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static GameObject UI(string name, Transform parent, float x = 0, float y = 0)
    {
        GameObject go = new GameObject(name);
        // The casts to RectTransform in Canvas and Stick expect the object's transform to be this
        // component.
        go.AddComponent<RectTransform>();
        if (parent)
            go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text t = UI(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Button Btn(string name, Transform parent, UnityAction onClick = null, string label = null)
    {
        GameObject go = UI(name, parent);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        if (onClick != null)
            b.onClick.AddListener(onClick);
        // An empty string still makes a child label, named after the button plus "Label" (for
        // example "PlayButtonLabel"); only null skips it.
        if (label != null)
            Label(name + "Label", go.transform, label);
        return b;
    }

    static InputField Field(string name, Transform parent)
    {
        GameObject go = UI(name, parent);
        go.AddComponent<Image>();
        return go.AddComponent<InputField>();
    }

    // A menu panel: the menu script with its CanvasGroup, shown (alpha 1) or hidden (alpha 0).
    static T Panel<T>(string name, Transform parent, float alpha = 0) where T : Component
    {
        GameObject go = UI(name, parent);
        CanvasGroup cg = go.AddComponent<CanvasGroup>();
        cg.alpha = alpha;
        // Raycasts follow visibility, so a panel built hidden can't be reached by the click and
        // type commands while they stay off.
        cg.blocksRaycasts = alpha > 0;
        // The CanvasGroup is added first, so it is already on the object when the menu script is
        // attached.
        return go.AddComponent<T>();
    }

    static Sprite Spr(string name, float w = 1, float h = 1)
    {
        return new Sprite(name, new Vector2(w, h));
    }

    static SpriteRenderer Picture(GameObject go, string name, float w = 1, float h = 1)
    {
        SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
        sr.sprite = Spr(name, w, h);
        return sr;
    }

    static BoxCollider2D Box(GameObject go, bool trigger = false)
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        // Pickups, the door, the player's MainItem and the death trigger get triggers; blocks,
        // projectiles and fighters get solid boxes.
        box.isTrigger = trigger;
        return box;
    }

    static Camera MainCamera()
    {
        // At z -10, tagged MainCamera, with an orthographic half-height of 5 units.
        GameObject go = Obj("MainCamera", null, 0, 0, -10);
        go.tag = "MainCamera";
        Camera cam = go.AddComponent<Camera>();
        cam.orthographicSize = 5;
        return cam;
    }

    static EventSystem Events()
    {
        return Obj("EventSystem").AddComponent<EventSystem>();
    }

    static RectTransform Canvas()
    {
        return (RectTransform)UI("Canvas", null).transform;
    }

    static Joystick Stick(string name, Transform canvas, float x, float y)
    {
        GameObject go = UI(name, canvas, x, y);
        go.AddComponent<Image>();
        Joystick j = go.AddComponent<Joystick>();
        GameObject thumb = UI(name + "Thumb", go.transform);
        thumb.AddComponent<Image>();
        // _canvas gets whatever parent is passed: the canvas in the editor, the MobileControls
        // object in the game.
        j.thumb = (RectTransform)thumb.transform;
        j._canvas = (RectTransform)canvas;
        return j;
    }

    // ---------- prefabs and the object container ----------

    static Transform prefabRoot;

    // Prefabs are kept under an inactive root: never found, updated or awoken; their copies are.
    static void PrefabRoot()
    {
        prefabRoot = Obj("Prefabs").transform;
        // Each call makes a new root and repoints the field, so Prefab places objects under the
        // latest one.
        prefabRoot.gameObject.SetActive(false);
    }

    static GameObject Prefab(string name, string tag = "Untagged")
    {
        GameObject go = Obj(name, prefabRoot);
        go.tag = tag;
        return go;
    }

    static GameObject Block(string name, float w = 1, float h = 1)
    {
        GameObject go = Prefab(name);
        // A block has a sprite of the given size and a solid box; Spikes, for example, is 1 by
        // 0.5.
        Picture(go, name, w, h);
        Box(go);
        return go;
    }

    static GameObject Crate(string name, BreakableObject.SurfaceMaterial material, GameObject explosion)
    {
        GameObject go = Block(name);
        BreakableObject b = go.AddComponent<BreakableObject>();
        b.surfMaterial = material;
        b.explosionPrefab = explosion;
        return go;
    }

    static GameObject Projectile()
    {
        GameObject go = Prefab("Projectile", "Bullet");
        Picture(go, "Projectile", 0.3f, 0.3f);
        // Gravity is off, so the rigidbody does not pull the projectile down.
        go.AddComponent<Rigidbody2D>().gravityScale = 0;
        Box(go);
        go.AddComponent<HorizontalProjectile>();
        return go;
    }

    static Character Fighter(string name, string tag, GameObject projectile)
    {
        GameObject go = Prefab(name, tag);
        // Fighters get an EditorSprite instead of a SpriteRenderer, and a WallCheckerFront child
        // 0.55 units ahead on x.
        go.AddComponent<EditorSprite>().editorSprite = Spr(name);
        go.AddComponent<Rigidbody2D>();
        Box(go);
        go.AddComponent<Animator>();
        Character c = go.AddComponent<Character>();
        c.WallCheckerFront = Obj("WallCheckerFront", go.transform, 0.55f, 0).transform;
        c.projectilePrefab = projectile;
        return c;
    }

    static GameObject Pickup(string name, string tag, PickupObject.ObjectType type, GameObject effect)
    {
        GameObject go = Prefab(name, tag);
        Picture(go, name, 0.5f, 0.5f);
        // Pickups are half-unit triggers, so characters pass through them.
        Box(go, true);
        PickupObject p = go.AddComponent<PickupObject>();
        p.type = type;
        p.pickupEffectPrefab = effect;
        return go;
    }

    static ObjectContainer.ThemePrefabs Theme(string name, params GameObject[] prefabs)
    {
        ObjectContainer.ThemePrefabs t = new ObjectContainer.ThemePrefabs();
        t.name = name;
        t.prefabs = new List<GameObject>(prefabs);
        return t;
    }

    static ObjectContainer.ObjectCategory Category(string name, params ObjectContainer.ThemePrefabs[] themes)
    {
        ObjectContainer.ObjectCategory c = new ObjectContainer.ObjectCategory();
        c.name = name;
        c.themes = new List<ObjectContainer.ThemePrefabs>(themes);
        return c;
    }

    // The inactive prefab root of a scene, with the level objects and their container.
    static ObjectContainer Prefabs()
    {
        // Must run first so every Prefab call below lands under this scene's new inactive root;
        // the explosion and pickup effect are made before the crates and pickups that keep them.
        PrefabRoot();

        GameObject explosion = Prefab("Explosion");
        Picture(explosion, "Explosion");
        GameObject pickupEffect = Prefab("PickupEffect");
        Picture(pickupEffect, "PickupEffect");
        GameObject projectile = Projectile();

        GameObject ground = Block("Ground");
        GameObject woodenBox = Crate("WoodenBox", BreakableObject.SurfaceMaterial.Wood, explosion);
        GameObject spikes = Block("Spikes", 1, 0.5f);
        spikes.AddComponent<Obstacle>();
        GameObject iceGround = Block("IceGround");
        GameObject glassBox = Crate("GlassBox", BreakableObject.SurfaceMaterial.Glass, explosion);

        Character player = Fighter("Player", "Player", projectile);
        player.gameObject.AddComponent<CharacterInput>();
        // Only the player gets CharacterInput and MainItem, a 0.6 by 0.6 trigger child placed 0.6
        // units ahead.
        Box(Obj("MainItem", player.transform, 0.6f, 0), true).size = new Vector2(0.6f, 0.6f);

        Character enemy = Fighter("Enemy", "Enemy", projectile);
        // Enemy and Shooter share the Fighter setup and the projectile and differ only in EnemyAI
        // type; both are tagged Enemy.
        enemy.gameObject.AddComponent<EnemyAI>().type = EnemyAI.EnemyType.Melee;
        Character shooter = Fighter("Shooter", "Enemy", projectile);
        shooter.gameObject.AddComponent<EnemyAI>().type = EnemyAI.EnemyType.Shootable;

        GameObject diamond = Pickup("Diamond", "Coin", PickupObject.ObjectType.Diamond, pickupEffect);
        GameObject key = Pickup("Key", "Key", PickupObject.ObjectType.Key, pickupEffect);
        // Tagged Finish, a 1 by 2 trigger with an Animator.
        GameObject door = Prefab("Door", "Finish");
        Picture(door, "Door", 1, 2);
        Box(door, true);
        door.AddComponent<Animator>();

        // The container sits under the inactive root too, so it is reached only through the fields
        // that hold it.
        ObjectContainer container = Obj("ObjectContainer", prefabRoot).AddComponent<ObjectContainer>();
        // Order matters to Find below, which returns the first name match in category, theme and
        // prefab order; the names here are all distinct.
        container.objectCategories = new List<ObjectContainer.ObjectCategory>
        {
            Category("BLOCKS", Theme("Grass", ground, woodenBox, spikes), Theme("Ice", iceGround, glassBox)),
            Category("CHARACTERS", Theme("Default", player.gameObject, enemy.gameObject, shooter.gameObject)),
            Category("ITEMS", Theme("Default", diamond, key, door)),
        };
        return container;
    }

    static GameObject Find(ObjectContainer container, string name)
    {
        // Returns null when no prefab has the name, and Preloaded then keeps a null prefab.
        foreach (ObjectContainer.ObjectCategory c in container.objectCategories)
            foreach (ObjectContainer.ThemePrefabs t in c.themes)
                foreach (GameObject p in t.prefabs)
                    if (p.name == name)
                        return p;
        return null;
    }

    // ---------- Menu ----------

    public static void BuildMenu()
    {
        // Menu starts with MainMenu shown and the other panels hidden; buttons swap panels with
        // Hide and Show or start a load through the loading panel.
        MainCamera();
        EventSystem eventSystem = Events();
        Transform canvas = Canvas();

        LevelManager levelManager = Obj("LevelManager").AddComponent<LevelManager>();
        Notification notification = Panel<Notification>("Notification", canvas);
        // The message Text lives on the panel object itself.
        notification.messageText = notification.gameObject.AddComponent<Text>();
        levelManager.notification = notification;

        LoadingMenu loading = Panel<LoadingMenu>("LoadingMenu", canvas);
        loading.loadingSlider = UI("LoadingSlider", loading.transform).AddComponent<Slider>();

        BaseMenu mainMenu = Panel<BaseMenu>("MainMenu", canvas, 1);
        LocalLevelsMenu localLevels = Panel<LocalLevelsMenu>("LocalLevelsMenu", canvas);
        FriendsMenu friends = Panel<FriendsMenu>("FriendsMenu", canvas);
        // Editor and Play load by scene name through the loading panel; the other buttons hide the
        // main menu and show their own panel.
        Btn("EditorButton", mainMenu.transform, () => loading.ShowAndLoad("LevelEditor"), "Editor");
        Btn("PlayButton", mainMenu.transform, () => loading.ShowAndLoad("Game"), "Play");
        Btn("LocalLevelsButton", mainMenu.transform, () => { mainMenu.Hide(); localLevels.Show(); }, "My levels");
        Btn("FriendsButton", mainMenu.transform, () => { mainMenu.Hide(); friends.Show(); }, "Friends");
        OnlineLevelsMenu onlineLevels = Panel<OnlineLevelsMenu>("OnlineLevelsMenu", canvas);
        Btn("OnlineLevelsButton", mainMenu.transform, () => { mainMenu.Hide(); onlineLevels.Show(); }, "Online levels");

        // Menu builds no level prefabs, so it makes its own inactive root to hold the tab
        // templates.
        PrefabRoot();

        localLevels.mainMenu = mainMenu;
        localLevels.levelTabsRoot = UI("LevelTabs", localLevels.transform).transform;
        GameObject levelTab = UI("LevelTab", prefabRoot);
        LocalLevelTab tab = levelTab.AddComponent<LocalLevelTab>();
        tab.levelNameText = levelTab.AddComponent<Text>();
        // The tab's Text and Button share its root object; the delete button is a child labelled
        // X.
        levelTab.AddComponent<Button>().onClick.AddListener(tab.OpenLevelButton);
        Btn("DeleteLevel", levelTab.transform, tab.DeleteLevelButton, "X");
        localLevels.levelTabPrefab = levelTab;
        localLevels.prevButton = Btn("PrevLevels", localLevels.transform, localLevels.PrevLevelsButton, "<").gameObject;
        localLevels.nextButton = Btn("NextLevels", localLevels.transform, localLevels.NextLevelsButton, ">").gameObject;
        Btn("BackButton", localLevels.transform, localLevels.BackButtonEvent, "Back");
        localLevels.pageLabel = Label("PageLabel", localLevels.transform, "1");

        onlineLevels.mainMenu = mainMenu;
        onlineLevels.levelTabsRoot = UI("OnlineLevelTabs", onlineLevels.transform).transform;
        GameObject onlineTab = UI("OnlineLevelTab", prefabRoot);
        OnlineLevelTab ot = onlineTab.AddComponent<OnlineLevelTab>();
        ot.levelNameText = Label("OnlineLevelName", onlineTab.transform);
        ot.authorText = Label("OnlineLevelAuthor", onlineTab.transform);
        ot.ratingText = Label("OnlineLevelRating", onlineTab.transform);
        onlineTab.AddComponent<Button>().onClick.AddListener(ot.PlayLevelButton);
        onlineLevels.levelTabPrefab = onlineTab;
        onlineLevels.prevButton = Btn("OnlinePrevLevels", onlineLevels.transform, onlineLevels.PrevLevelsButton, "<").gameObject;
        onlineLevels.nextButton = Btn("OnlineNextLevels", onlineLevels.transform, onlineLevels.NextLevelsButton, ">").gameObject;
        Btn("OnlineBackButton", onlineLevels.transform, onlineLevels.BackButtonEvent, "Back");
        onlineLevels.pageLabel = Label("OnlinePageLabel", onlineLevels.transform, "1");

        friends.contentRoot = UI("FriendsContent", friends.transform).transform;
        GameObject friendTab = UI("FriendTab", prefabRoot);
        FriendTab ft = friendTab.AddComponent<FriendTab>();
        ft.nameText = Label("FriendName", friendTab.transform);
        ft.descriptionText = Label("FriendDescription", friendTab.transform);
        friends.friendTabPrefab = friendTab;
        friends.eventSystem = eventSystem;
        // Two listeners run in order: the friends panel hides, then the main menu shows.
        Btn("FriendsBackButton", friends.transform, friends.Hide, "Back").onClick.AddListener(mainMenu.Show);

        ConfirmMenu confirm = Panel<ConfirmMenu>("ConfirmMenu", canvas);
        confirm.levelLabel = Label("ConfirmLabel", confirm.transform);
        confirm.suffix = "CONFIRM_SUFFIX";
        confirm.localLevelsMenu = localLevels;
        Btn("ConfirmOK", confirm.transform, confirm.ConfirmButton, "Delete");
        Btn("ConfirmCancel", confirm.transform, confirm.Hide, "Cancel");

        Obj("UIWindowManager").AddComponent<UIWindowManager>();
        // Unlike the menu panels, this window starts shown at alpha 1, with Toggle as its escape
        // key action.
        Panel<UIWindow>("Window", canvas, 1).escapeKeyAction = UIWindow.EscapeKeyAction.Toggle;

        // A UI object holding the online scripts, two input fields and five buttons bound to
        // FTPController methods.
        GameObject online = UI("Online", canvas);
        online.AddComponent<WorkFTP>();
        online.AddComponent<DatabaseController>();
        FTPController ftp = online.AddComponent<FTPController>();
        ftp.fileName = Field("FileName", online.transform);
        ftp.score = Field("Score", online.transform);
        Btn("Upload", online.transform, ftp.UploadFileButton, "Upload");
        Btn("Load", online.transform, ftp.LoadFileButton, "Load");
        Btn("ShowLocal", online.transform, ftp.ShowLocalFileButton, "Local");
        Btn("ShowServer", online.transform, ftp.ShowServerFileButton, "Server");
        Btn("SetScore", online.transform, ftp.SetScoreButton, "Score");

        Obj("ScreenMaker").AddComponent<ScreenMaker>();
    }

    // ---------- LevelEditor ----------

    public static void BuildLevelEditor()
    {
        Camera cam = MainCamera();
        // The camera script gets its joystick and editor below, once they exist.
        LevelEditorCamera editorCamera = cam.gameObject.AddComponent<LevelEditorCamera>();

        ObjectContainer container = Prefabs();

        // Centred at (19.5, 9.5), so the 40 by 20 collider spans x from -0.5 to 39.5 and y from
        // -0.5 to 19.5.
        GameObject gridObject = Obj("Grid", null, gridSize.x / 2 - 0.5f, gridSize.y / 2 - 0.5f);
        gridObject.tag = "Grid";
        SpriteRenderer grid = Picture(gridObject, "Grid");
        grid.size = gridSize;
        // A 3D BoxCollider the size of the grid and one unit deep.
        gridObject.AddComponent<BoxCollider>().size = new Vector3(gridSize.x, gridSize.y, 1);

        EventSystem eventSystem = Events();
        Transform canvas = Canvas();
        Label("HUDText", canvas).gameObject.AddComponent<HUDCameraPosition>();
        // At (150, 150) in canvas units; the same object goes to the camera and, as a GameObject,
        // to the editor.
        Joystick joystick = Stick("Joystick", canvas, 150, 150);
        editorCamera.mobileJoystick = joystick;

        LevelEditor editor = Obj("LevelEditor").AddComponent<LevelEditor>();
        editorCamera.levelEditor = editor;
        editor.gameType = LevelEditor.GameType.SideScroller;
        editor.grid = grid;
        editor.gridSize = gridSize;
        editor.container = container;
        editor.eventSystem = eventSystem;
        editor.joystick = joystick.gameObject;
        editor.categoriesPanel = UI("Categories", canvas).transform;
        editor.objectListRoot = UI("ObjectLists", canvas).transform;

        // Templates live under the inactive prefab root; the category and theme buttons get empty
        // labels, and the object button gets an icon Image for ObjectSelectionButton.
        Button categoryButton = Btn("CategoryButton", prefabRoot, null, "");
        GameObject scrollView = UI("ObjectScrollView", prefabRoot);
        UI("ObjectScrollContent", scrollView.transform).AddComponent<GridLayoutGroup>();
        UI("ThemeButtons", scrollView.transform).AddComponent<HorizontalLayoutGroup>();
        Button objectButton = Btn("ObjectButton", prefabRoot);
        objectButton.gameObject.AddComponent<ObjectSelectionButton>().iconImage = UI("ObjectIcon", objectButton.transform).AddComponent<Image>();
        Button themeButton = Btn("ThemeButton", prefabRoot, null, "");
        editor.categoryButtonTemplate = categoryButton.gameObject;
        editor.categoryScrollViewTemplate = scrollView;
        editor.categoryScrollViewButtonTemplate = objectButton.gameObject;
        editor.categoryThemeButtonTemplate = themeButton.gameObject;

        GameObject currentObject = UI("CurrentObject", canvas);
        editor.currentObjectIcon = UI("CurrentObjectIcon", currentObject.transform).AddComponent<Image>();
        currentObject.SetActive(false);

        string[] tools = { "DrawTool", "EraseTool", "ViewTool" };
        editor.toolButtons = new ToolSelectionButton[tools.Length];
        for (int i = 0; i < tools.Length; i++)
        {
            // A copy per pass, because the lambda would otherwise capture the shared loop variable
            // and every tool button would pass 3. Modes are 0 Draw, 1 Erase and 2 View, matching
            // the toolButtons indexes.
            int mode = i;
            Button b = Btn(tools[i], canvas, () => editor.ToolButtonClickEvent(mode));
            ToolSelectionButton tool = b.gameObject.AddComponent<ToolSelectionButton>();
            tool.selectionIcon = UI(tools[i] + "Selected", b.transform);
            // Every tool starts with its selection icon hidden.
            tool.selectionIcon.SetActive(false);
            editor.toolButtons[i] = tool;
        }

        // The save and exit panels are built hidden, each with a confirm and a cancel button.
        editor.savePanel = Panel<BaseMenu>("SavePanel", canvas);
        editor.levelSaveInput = Field("LevelNameInput", editor.savePanel.transform);
        Btn("SaveConfirm", editor.savePanel.transform, editor.ConfirmLevelNameButtonEvent, "OK");
        Btn("SaveCancel", editor.savePanel.transform, editor.HideSavePanelButtonEvent, "Cancel");

        editor.exitPanel = Panel<BaseMenu>("ExitPanel", canvas);
        Btn("ExitConfirm", editor.exitPanel.transform, editor.ConfirmExit, "Save and exit");
        Btn("ExitCancel", editor.exitPanel.transform, editor.HideExitMenu, "Cancel");

        Btn("PlayButton", canvas, editor.PlayButtonEvent, "Play");
        Btn("SaveButton", canvas, () => editor.SaveLevelButtonEvent(false), "Save");
        Btn("ExitButton", canvas, editor.ShowExitMenu, "Exit");

        editor.notificationText = Label("NotificationText", canvas);
        editor.notificationText.gameObject.AddComponent<Animation>();

        editor.preloadedObjects = new List<LevelEditor.PreloadedObject>();
        // The level starts with the Player at cell (2, 1) above a ground row on y 0 from x 0 to
        // 11, twelve blocks.
        editor.preloadedObjects.Add(Preloaded(Find(container, "Player"), 2, 1));
        for (int x = 0; x < 12; x++)
            editor.preloadedObjects.Add(Preloaded(Find(container, "Ground"), x, 0));
        editor.limitedTags = new List<string> { "Player", "Finish" };
        editor.requiredTags = new List<string> { "Player" };

        Obj("ScreenMaker").AddComponent<ScreenMaker>();
    }

    static LevelEditor.PreloadedObject Preloaded(GameObject prefab, int x, int y)
    {
        // Pairs a prefab with a grid cell as one entry of the editor's preloaded list.
        LevelEditor.PreloadedObject p = new LevelEditor.PreloadedObject();
        p.objectPrefab = prefab;
        p.objectPosition = new CellPoint(x, y);
        return p;
    }

    // ---------- Game ----------

    public static void BuildGame()
    {
        // Game builds the same prefab set as the editor, a loader, sound, a HUD, pause and
        // game-over panels, rating buttons and mobile controls.
        Camera cam = MainCamera();
        cam.gameObject.AddComponent<CamerFollow>();

        ObjectContainer container = Prefabs();

        // Unlike the editor's grid, this one stays at the origin with no size or collider set
        // here.
        GameObject gridObject = Obj("Grid");
        SpriteRenderer grid = Picture(gridObject, "Grid");

        LevelLoader loader = Obj("LevelLoader").AddComponent<LevelLoader>();
        loader.container = container;
        loader.grid = grid;
        loader.gridSize = gridSize;
        loader.loadOnStart = false;

        GameObject sound = Obj("SoundController");
        sound.AddComponent<AudioSource>();
        SoundController sc = sound.AddComponent<SoundController>();
        sc.glassCrackSound = new AudioClip("glassCrack");
        sc.woodCrackSound = new AudioClip("woodCrack");
        sc.quickAttackSound = new AudioClip("quickAttack");
        sc.coinSound = new AudioClip("coin");
        sc.keySound = new AudioClip("key");
        sc.winSound = new AudioClip("win");

        Events();
        Transform canvas = Canvas();
        GameController gc = Obj("GameController").AddComponent<GameController>();
        gc.menuSceneName = "Menu";
        gc.levelEditorSceneName = "LevelEditor";
        gc.enableMobileInput = mobile;
        // A trigger box on its own object at the origin.
        gc.deathTrigger = Box(Obj("DeathTrigger"), true);

        gc.targetText = Label("TargetText", canvas);
        Label("MissionText", canvas);
        Btn("PauseButton", canvas, () => gc.SetPaused(true), "Pause");

        gc.pauseMenu = Panel<BaseMenu>("PauseMenu", canvas);
        Btn("PauseResume", gc.pauseMenu.transform, () => gc.SetPaused(false), "Resume");
        Btn("PauseRestart", gc.pauseMenu.transform, gc.RestartLevel, "Restart");
        Btn("PauseExitToMenu", gc.pauseMenu.transform, gc.ExitToMenu, "Menu");
        // The editor buttons in both menus are kept as objects on the controller.
        gc.editorButtonPause = Btn("PauseExitToEditor", gc.pauseMenu.transform, gc.ExitToLevelEditor, "Editor").gameObject;

        gc.gameOverMenu = Panel<BaseMenu>("GameOverMenu", canvas);
        Transform end = gc.gameOverMenu.transform;
        gc.endText = Label("EndText", end);
        gc.resultText = Label("ResultText", end);
        Btn("EndRestart", end, gc.RestartLevel, "Restart");
        Btn("EndExitToMenu", end, gc.ExitToMenu, "Menu");
        gc.editorButtonEnd = Btn("EndExitToEditor", end, gc.ExitToLevelEditor, "Editor").gameObject;
        gc.rateTab = UI("RateTab", end);
        gc.rateButtons = new Button[5];
        for (int i = 0; i < 5; i++)
        {
            // Copied per pass so the buttons rate 1 to 5, rather than all capturing the loop
            // variable's final value; they are named Rate1 to Rate5.
            int rating = i + 1;
            gc.rateButtons[i] = Btn("Rate" + rating, gc.rateTab.transform, () => gc.RateLevel(rating));
        }
        // Index 0 is the empty star and index 1 the filled one.
        gc.rateSprites = new Sprite[] { Spr("StarEmpty"), Spr("StarFilled") };

        gc.mobileControls = UI("MobileControls", canvas);
        gc.moveJoystick = Stick("MoveJoystick", gc.mobileControls.transform, 150, 150);
        gc.jumpButton = ControlBtn("JumpButton", gc.mobileControls.transform);
        gc.attackButton = ControlBtn("AttackButton", gc.mobileControls.transform);
        // The controls are built in every case but are active only when mobile is true.
        gc.mobileControls.SetActive(mobile);

        // Here a plain object, not a UI one, holds the two online scripts.
        GameObject online = Obj("Online");
        online.AddComponent<WorkFTP>();
        online.AddComponent<DatabaseController>();
    }

    static ControlButton ControlBtn(string name, Transform parent)
    {
        Button b = Btn(name, parent);
        ControlButton c = b.gameObject.AddComponent<ControlButton>();
        // A click on the button calls the ControlButton's OnClick.
        b.onClick.AddListener(c.OnClick);
        return c;
    }
}
