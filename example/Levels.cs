// The host's part: builds in code the objects that the "Menu" and "Game" scenes hold and blank placeholder
// prefabs, standing in for the scene and prefab files that this source set lacks. Each script is attached as
// the scene holds it, with its inspector values; the scripts' own Awake, OnEnable and Start join the parts.
using System.Collections.Generic;
using UnityEngine;

public static class Levels
{
    /// <summary>
    /// Clip ids for the "Sound" channel, in this order; SoundManager creates one AudioSource per
    /// id, named after the id and holding a 0.5 second clip of the same name.
    /// </summary>
    public static readonly string[] SOUNDS = { "click", "car_turn", "eat_coins", "car-collision", "start", "run" };

    /// <summary>
    /// Passes the two scene builders to Application.RegisterLevel under their level names, then
    /// passes each placeholder prefab to Resources.Register under the path the game loads it by.
    /// </summary>
    public static void Register()
    {
        Application.RegisterLevel("Menu", BuildMenu);
        Application.RegisterLevel("Game", BuildGame);
        // Creates one moto per entry of Global.MOTO_NAME, at "Car/Moto0" to "Car/Moto4"; these are
        // the only prefabs given an Animation.
        for (int i = 0; i < Global.MOTO_NAME.Length; i++)
            Prefab("Car/Moto" + i, "Moto" + i, new Vector3(1.5f, 2, 3), true);
        // The load path is the full item name and the object name is the part after the slash:
        // "Item/Coin" is registered as an object named "Coin", lifted to y = 1. A name without a
        // slash would give IndexOf -1, so Substring(0) would keep the whole name.
        foreach (string name in Global.ITEM_NAME) Prefab(name, name.Substring(name.IndexOf('/') + 1), new Vector3(2, 2, 2), false).transform.position = new Vector3(0, 1, 0);
        // NPC cars get names the same way ("Npc/Car0" gives "Car0"), with a 2.5 x 2 x 5 collider;
        // the police car in BuildGame uses the same size.
        foreach (string name in Global.NPC_CAR_NAME) Prefab(name, name.Substring(name.IndexOf('/') + 1), new Vector3(2.5f, 2, 5), false);
        Resources.Register("Effects/E_COIN", new GameObject("E_COIN"));
        // The line-segment prefab carries only a LineRenderer, with no collider or material.
        GameObject line = new GameObject("LineSegObj");
        line.AddComponent<LineRenderer>();
        Resources.Register("TouchLine/LineSegObj", line);
    }

    /// <summary>
    /// Each placeholder gets a box collider of the given size and a MeshRenderer with a single
    /// material; moto selects whether an Animation is added as well.
    /// </summary>
    private static GameObject Prefab(string path, string name, Vector3 size, bool moto)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<BoxCollider>().size = size;
        go.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material(Shader.Find("iPhone/SolidTexture")) };
        if (moto) go.AddComponent<Animation>();
        Resources.Register(path, go);
        return go;
    }

    #region helpers
    /// <summary>
    /// With a null parent the object stays a root. localPosition is set after parenting because the
    /// parent setter keeps the world pose, which would leave the child offset by the parent's
    /// position; x and y are therefore local to the parent, and z is always 0.
    /// </summary>
    public static GameObject Node(Transform parent, string name, float x = 0, float y = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// Creates a Node and returns the component added to it, not the GameObject; use .gameObject or
    /// .transform to add children.
    /// </summary>
    private static T Add<T>(Transform parent, string name, float x = 0, float y = 0) where T : Component
    {
        return Node(parent, name, x, y).AddComponent<T>();
    }

    /// <summary>
    /// The default text "0" makes counters show zero until a script writes to them; callers pass
    /// string.Empty where a field should start blank.
    /// </summary>
    private static UILabel Label(Transform parent, string name, string text = "0", float x = 0, float y = 0)
    {
        UILabel label = Add<UILabel>(parent, name, x, y);
        label.text = text;
        return label;
    }

    /// <summary>
    /// The 100 x 100 collider is what a touch hits. The "Background" sprite is always added, but
    /// the "Label" child only exists when a caption is given, so captionless buttons have no Label
    /// to find.
    /// </summary>
    private static GameObject Button(Transform parent, string name, float x = 0, float y = 0, string caption = null)
    {
        GameObject go = Node(parent, name, x, y);
        go.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
        go.AddComponent<UIButton>();
        Add<UISprite>(go.transform, "Background");
        if (caption != null) Label(go.transform, "Label", caption);
        return go;
    }

    /// <summary>
    /// Same as Add at the parent's origin; used wherever a game script is attached as the scene
    /// holds it.
    /// </summary>
    private static T Script<T>(Transform parent, string name) where T : Component
    {
        return Add<T>(parent, name);
    }

    /// <summary>
    /// Attaches script T, a "Text" label and one plain button per name. It returns the dialog's
    /// transform so callers can add extra children beside Text, such as shortGold or coinNum.
    /// </summary>
    private static Transform Dialog<T>(Transform parent, string name, string text, params string[] buttons) where T : Component
    {
        Transform t = Script<T>(parent, name).transform;
        Label(t, "Text", text);
        foreach (string button in buttons) Button(t, button);
        return t;
    }

    /// <summary>
    /// Sets where a slider, checkbox or input sends its change message; any other component type is
    /// left unchanged.
    /// </summary>
    private static void Receiver(Component widget, GameObject receiver, string function)
    {
        if (widget is UISlider) { ((UISlider)widget).eventReceiver = receiver; ((UISlider)widget).functionName = function; }
        if (widget is UICheckbox) { ((UICheckbox)widget).eventReceiver = receiver; ((UICheckbox)widget).functionName = function; }
        if (widget is UIInput) { ((UIInput)widget).eventReceiver = receiver; ((UIInput)widget).functionName = function; }
    }

    /// <summary>
    /// Builds root (with a UIPanel only if panel is true), then "Camera" holding Camera and
    /// UICamera, then "Anchor", and returns Anchor. An orthographicSize of half the screen height
    /// maps one world unit to one pixel vertically, e.g. 320 for a 640 pixel tall screen.
    /// </summary>
    private static Transform UICameraAnchor(string rootName, bool mainCamera, bool panel)
    {
        GameObject root = Node(null, rootName);
        if (panel) root.AddComponent<UIPanel>();
        GameObject cam = Node(root.transform, "Camera");
        cam.AddComponent<Camera>().orthographicSize = Screen.height / 2f;
        cam.AddComponent<UICamera>();
        // Only the menu's UIRoot takes the MainCamera tag; in the Game scene the 3D camera built
        // in BuildGame holds it instead.
        if (mainCamera) cam.tag = "MainCamera";
        return Node(cam.transform, "Anchor").transform;
    }

    /// <summary>
    /// ExistReward (with its Num label and Box button) and NoReward are siblings under the box, so
    /// either branch can be shown on its own.
    /// </summary>
    private static void RewardBox(Transform parent, string name)
    {
        Transform box = Node(parent, name).transform;
        Transform exist = Node(box, "ExistReward").transform;
        Label(exist, "Num");
        Button(exist, "Box");
        Button(box, "NoReward");
    }

    private static void SoundManager()
    {
        Transform sm = Script<IceSoundManager>(null, "SoundManager").transform;
        foreach (string channel in new[] { "Sound", "Music" })
        {
            Transform ch = Node(sm, channel).transform;
            // The "Sound" channel gets every id in SOUNDS, while "Music" gets only "bgm".
            foreach (string id in channel == "Sound" ? SOUNDS : new[] { "bgm" })
            {
                AudioSource source = Add<AudioSource>(ch, id);
                // Music clips are 120 seconds long and loop; sound clips are 0.5 seconds and play
                // once.
                source.clip = new AudioClip { name = id, length = channel == "Music" ? 120f : 0.5f };
                source.loop = channel == "Music";
            }
        }
    }

    /// <summary>
    /// Sliders sit under OptionDlg/DragPanel/ItemLayer, and every widget sends its message to the
    /// dialog's own GameObject. The gravity checkbox is a child of its slider.
    /// </summary>
    private static OptionDlg OptionDlg(Transform parent)
    {
        OptionDlg dlg = Script<OptionDlg>(parent, "OptionDlg");
        Transform t = dlg.transform;
        Transform layer = Node(Node(t, "DragPanel").transform, "ItemLayer").transform;
        UISlider gravity = Add<UISlider>(layer, "GravitySensor");
        Receiver(gravity, dlg.gameObject, "OnSliderChangeGravitySensor");
        Receiver(Add<UICheckbox>(gravity.transform, "Checkbox"), dlg.gameObject, "OnActivateGravitySensor");
        Receiver(Add<UISlider>(layer, "MusicVolume"), dlg.gameObject, "OnSliderChangeMusicVolume");
        Receiver(Add<UISlider>(layer, "SoundVolume"), dlg.gameObject, "OnSliderChangeSoundVolume");
        // Find returns the DragPanel node created above, since it is the only child with that
        // name.
        Receiver(Add<UICheckbox>(t.Find("DragPanel"), "Button"), dlg.gameObject, "OnActivateButton");
        Label(t, "Title", "Options");
        Button(t, "backBtn");
        Button(t, "rate");
        return dlg;
    }
    #endregion

    /// <summary>
    /// Builds the menu UI under a main-tagged camera, a separate panel-rooted Popup tree for modal
    /// dialogs, the 3D ShowMotos tree for the shop, and the sound manager, in that order.
    /// </summary>
    public static void BuildMenu()
    {
        Transform mainUI = Node(UICameraAnchor("UIRoot", true, false), "MainUI").transform;

        Transform main = Script<MainMenu>(mainUI, "MainDlg").transform;
        // Each of the six buttons is captioned with its own name.
        foreach (string name in new[] { "play", "help", "more", "rank", "option", "achievement" }) Button(main, name, 0, 0, name);
        Label(Node(main.Find("achievement"), "sign").transform, "Number");
        Label(main, "title", "DEATH MOTO");
        Button(main, "rate");
        SoundButton sound = Script<SoundButton>(main, "Sound");
        // The list order matters for SoundButton: SoundOn is at index 0 and SoundOff at index 1.
        sound.btns = new List<GameObject> { Button(sound.transform, "SoundOn"), Button(sound.transform, "SoundOff") };

        Transform help = Script<HelpDlg>(mainUI, "HelpDlg").transform;
        Label(help, "Text", "Tilt or press the arrows to steer, hold to speed up, brake to slow down.");
        Button(help, "backBtn");
        Button(help, "rate");

        Transform rank = Script<RankDlg>(mainUI, "RankDlg").transform;
        GameObject drag = Node(rank, "DragPanel");
        // The clip area is 600 x 400 around the panel's centre, and the collider has the same
        // size, so drags are caught over exactly the visible list.
        drag.AddComponent<UIPanel>().clipRange = new Vector4(0, 0, 600, 400);
        drag.AddComponent<BoxCollider>().size = new Vector3(600, 400, 10);
        IceScrollPanel scroll = drag.AddComponent<IceScrollPanel>();
        IceItemContainer items = Script<IceItemContainer>(drag.transform, "ItemLayer");
        // clipRange.w is 400, so the item layer starts at y = 200.
        items.transform.localPosition = new Vector3(0, drag.GetComponent<UIPanel>().clipRange.w / 2, 0); // the list's top at the clip's top edge
        scroll.ScrollContent = items.transform;
        scroll.mouseEnabled = true;
        // Creates twenty rank rows, each with four blank labels for the scripts to fill.
        for (int i = 0; i < 20; i++)
        {
            Transform item = Node(items.transform, "Item" + i).transform;
            foreach (string name in new[] { "idx", "namefield", "score", "time" }) Label(item, name, string.Empty);
        }
        Button(rank, "backBtn");
        Button(rank, "rate");

        SelectCarDlg shop = Script<SelectCarDlg>(mainUI, "SelectCarDlg");
        Transform s = shop.transform;
        Label(Node(s, "coin").transform, "coinNum");
        Transform title = Node(s, "Title").transform;
        Label(title, "coinNum");
        Button(title, "buyBtn", 0, 0, "buy");
        Transform select = Node(s, "selectCarBtn").transform;
        Label(select, "name", string.Empty);
        Button(select, "leftButtonContainer");
        Button(select, "rightButtonContainer");
        Transform lockPan = Node(Node(s, "lock").transform, "lockPan").transform;
        // Each moto has an icon with four sprites, one for each lock and selection state.
        for (int i = 0; i < Global.MOTO_NAME.Length; i++)
        {
            Transform icon = Node(lockPan, "icon" + i).transform;
            foreach (string name in new[] { "lock", "unlock", "selectedLocked", "selectedUnlocked" }) Add<UISprite>(icon, name);
        }
        // lifePan hangs under the shop's play button, which is captioned "play".
        Transform lifePan = Node(Button(s, "play", 0, 0, "play").transform, "lifePan").transform;
        foreach (string bar in new[] { "life", "speed", "score" })
        {
            Transform container = Node(lifePan, bar + "ItemContainer").transform;
            // The score bar gets MAX_REINFORCED_SCORE_MULTIPLE slots and the other two bars get 5,
            // so with that constant at 5 every bar has five gray/green slot pairs.
            for (int i = 0; i < (bar == "score" ? Global.MAX_REINFORCED_SCORE_MULTIPLE : 5); i++)
            {
                Transform slot = Node(container, "slot" + i).transform;
                Add<UISprite>(slot, "gray");
                Add<UISprite>(slot, "green");
            }
            Label(Node(lifePan, bar + "Item").transform, "num");
        }
        foreach (string name in new[] { "backBtn", "rate", "addIconLife", "addIconSpeed", "addIconScore", "freeCoin" }) Button(s, name);
        RewardBox(s, "UIRewardBox");

        OptionDlg(mainUI);

        AchievementDlg achievement = Script<AchievementDlg>(mainUI, "AchievementDlg");
        achievement.items = new List<GameObject>();
        // Creates five achievement rows, added to achievement.items in index order; their buttons
        // are named receiveBtn0 to receiveBtn4, so each can be told apart by name.
        for (int i = 0; i < 5; i++)
        {
            Transform item = Node(achievement.transform, "Item" + i).transform;
            Label(item, "meter");
            Label(item, "introduction", string.Empty);
            Label(item, "name", string.Empty);
            Add<UISprite>(item, "new");
            Button(item, "receiveBtn" + i, 0, 0, "receive");
            achievement.items.Add(item.gameObject);
        }
        Button(achievement.transform, "backBtn");
        Button(achievement.transform, "rate");

        // Popup has its own camera without the MainCamera tag, and a UIPanel on its root.
        Transform popup = Node(UICameraAnchor("Popup", false, true), "PopupUI").transform;
        Add<UISprite>(popup, "Background");
        Label(Script<Loading>(popup, "Loading").transform, "Num");
        Dialog<QuitDlg>(popup, "QuitDlg", "Quit the game?", "confirmBtn", "noBtn", "yesBtn", "moreBtn");
        // Dialog returns the dialog's transform, so the shortGold label is added beside Text.
        Label(Dialog<NotEnoughGoldDlg>(popup, "NotEnoughGoldDlg", "Not enough gold, short by", "confirmBtn", "cancelBtn"), "shortGold");
        // CarNotBuyDlg and HadReinforcedDlg reuse the NotEnoughGoldDlg script, each with a single
        // confirm button.
        Dialog<NotEnoughGoldDlg>(popup, "CarNotBuyDlg", "Buy this moto first", "confirmBtn");
        Dialog<ReinforcedConfirmedDlg>(popup, "ReinforcedConfirmedDlg", "Reinforce this moto?", "confirmBtn", "cancelBtn");
        Dialog<NotEnoughGoldDlg>(popup, "HadReinforcedDlg", "Fully reinforced", "confirmBtn");
        Dialog<RateDlg>(popup, "RateDlg", "Rate Death Moto?", "confirmBtn", "cancelBtn");
        Label(Dialog<FreeGoldDlg>(popup, "FreeGoldDlg", "Free gold", "yesBtn"), "coinNum");

        // ShowMotos is a root outside the UI; ShowMoto0 to ShowMoto4 are added to shop.carList in
        // index order, and lifes starts empty.
        Transform motos = Node(null, "ShowMotos").transform;
        Transform container2 = Node(motos, "ShowMotosContainer").transform;
        Node(container2, "Floor");
        Node(motos, "Panel");
        shop.carList = new List<GameObject>();
        for (int i = 0; i < Global.MOTO_NAME.Length; i++) shop.carList.Add(Node(container2, "ShowMoto" + i));
        shop.lifes = new List<GameObject>();

        SoundManager();
    }

    /// <summary>
    /// Builds the HUD and dialogs under an untagged UI camera, then the tagged 3D camera that
    /// carries Game, the police car, the road tiles and the sound manager.
    /// </summary>
    public static void BuildGame()
    {
        Transform anchor = UICameraAnchor("UIRoot", false, false);

        Transform ui = Script<GameUI>(anchor, "GameUI").transform;
        Add<UISprite>(Node(ui, "BloodEffect").transform, "Blood");
        // HUD positions are local to GameUI: brake at (400, -100), the steering arrows at (±400,
        // -250) and pause at (400, 280).
        Button(ui, "BtnBrake", 400, -100, "brake");
        // The Life node is stretched five times along x.
        Node(ui, "Life").transform.localScale = new Vector3(5, 1, 1);
        foreach (string name in new[] { "DistanceTxt", "ScoreTxt", "CoinNumTxt", "TimeTxt", "SpeedTxtUnits", "SpeedTxtTens", "SpeedTxtHundred", "HighestScoreTxt", "ScoreTimes" })
            Label(ui, name);
        Label(Node(ui, "AchievementCue").transform, "meter");
        foreach (string name in new[] { "RightAcc", "LeftAcc", "NitrogenSlider" }) Add<UISlider>(ui, name);
        Node(ui, "Pointer");
        Add<UISprite>(ui, "IconMagnet");
        Add<UISprite>(ui, "IconSuper");
        Button(ui, "leftButton", -400, -250);
        Button(ui, "rightButton", 400, -250);
        Button(ui, "PauseLabel", 400, 280, "pause");

        Transform dlg = Node(anchor, "GameDlg").transform;
        Add<UISprite>(dlg, "Background");
        Label(Script<Loading>(dlg, "Loading").transform, "Num");

        CountDownShow countDown = Script<CountDownShow>(dlg, "CountDown");
        Label(countDown.transform, "Hint", "Tap to start");
        countDown.nums = new List<GameObject>();
        // The countdown sprites are added in the order 3, 2, 1, each with a label showing its
        // digit.
        foreach (string n in new[] { "3", "2", "1" })
        {
            GameObject num = Add<UISprite>(countDown.transform, "Num" + n).gameObject;
            Label(num.transform, "Label", n);
            countDown.nums.Add(num);
        }

        OverDlg over = Script<OverDlg>(dlg, "DlgOver");
        // over.btns starts empty here, whereas pause.btns below is filled with its three buttons.
        over.btns = new List<Transform>();
        Transform panel = Node(over.transform, "Panel").transform;
        panel.gameObject.AddComponent<BoxCollider>().size = new Vector3(600, 400, 1);
        Transform high = Node(panel, "HighScore").transform;
        foreach (string name in new[] { "Distance", "Score", "Time", "Gold" }) Label(high, name);
        // The record animation has two frames: "normal" at index 0 and "record" at index 1.
        Script<UISpriteAnimation>(high, "Record").frames = new List<string> { "normal", "record" };
        // Submitting the SubmitText input sends OnStartEnter to the over dialog's GameObject.
        Receiver(Add<UIInput>(over.transform, "SubmitText"), over.gameObject, "OnStartEnter");
        Button(over.transform, "Submit", 0, 0, "submit");
        Add<UIInput>(Node(over.transform, "SubmitScore").transform, "EnterName");
        foreach (string name in new[] { "Menu", "Restart", "Option" }) Button(over.transform, name, 0, 0, name);
        RewardBox(over.transform, "GameRewardBox");

        PauseDlg pause = Script<PauseDlg>(dlg, "DlgPause");
        pause.btns = new List<Transform>();
        foreach (string name in new[] { "Continue", "Restart", "Menu" }) pause.btns.Add(Button(pause.transform, name, 0, 0, name).transform);
        RewardBox(pause.transform, "GameRewardBox");

        // The in-game options dialog is built inactive.
        OptionDlg(dlg).gameObject.SetActive(false);

        GameObject cam = Node(null, "MainCamera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 6, -20);
        cam.AddComponent<Camera>();
        Game game = cam.AddComponent<Game>();
        GameObject police = Node(null, "PoliceCar");
        // The police car starts 1000 units behind the origin with a looping siren clip, and Game
        // receives its transform.
        police.transform.position = new Vector3(0, 0, -1000);
        police.AddComponent<BoxCollider>().size = new Vector3(2.5f, 2, 5);
        AudioSource siren = police.AddComponent<AudioSource>();
        siren.clip = new AudioClip { name = "police" };
        siren.loop = true;
        game.policeCar = police.transform;

        GameScene scene = Script<GameScene>(null, "GameScene");
        List<SceneObject> tiles = new List<SceneObject>();
        // Creates MAX_SCENE_NUM * 2 tiles, which is 6, with idx i % 3 giving 0, 1, 2, 0, 1, 2, so
        // each ground type appears twice.
        for (int i = 0; i < Global.MAX_SCENE_NUM * 2; i++)
        {
            SceneObject tile = Script<SceneObject>(scene.transform, "Ground" + i);
            tile.idx = i % Global.MAX_SCENE_NUM;
            // Each tile's bounds are 16 wide, matching road edges at |x| = 8, and 200 long.
            tile.gameObject.AddComponent<MeshRenderer>().meshBounds = new Bounds(Vector3.zero, new Vector3(16, 0.1f, 200));
            tiles.Add(tile);
        }
        scene.scenes = tiles.ToArray();

        SoundManager();
    }
}
