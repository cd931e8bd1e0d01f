// The example that plays Unity's part: one builder per scene, making the objects the scripts find
// by name and wiring their public fields and buttons as Unity's inspector would.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Each builder makes a scene's objects under the names scripts look up, as GroundCursor finds
/// "GameManager", and puts the new components into the scripts' public fields.
/// </summary>
public static class Scenes
{
    public static readonly string[] names = { "Title", "Multi", "Manage", "Play", "Dummy" };

    /// <summary>
    /// Program.Main calls this before its first LoadScene, so "Title" already has a builder by
    /// then; the Dummy builder adds no objects at all.
    /// </summary>
    public static void register()
    {
        EngineHost.registerScene("Title", buildTitle);
        EngineHost.registerScene("Multi", buildMulti);
        EngineHost.registerScene("Manage", buildManage);
        EngineHost.registerScene("Play", buildPlay);
        EngineHost.registerScene("Dummy", () => { });
    }

    /// <summary>
    /// Passing false to SetParent keeps the new object's local position, rotation and scale as they
    /// are, instead of changing them to hold its world placement.
    /// </summary>
    static GameObject ui(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    static T ui<T>(string name, Transform parent) where T : Component
    {
        return ui(name, parent).AddComponent<T>();
    }

    static Text text(string name, Transform parent, string value)
    {
        Text t = ui<Text>(name, parent);
        t.text = value;
        return t;
    }

    /// <summary>
    /// A canvas is a root object with no parent, and the UI helpers here hang their objects under
    /// it or under its children.
    /// </summary>
    static Canvas canvas(string name)
    {
        return new GameObject(name, typeof(RectTransform)).AddComponent<Canvas>();
    }

    /// <summary>
    /// A label is a child Text named after the button, so StartButton gets StartButtonLabel. The
    /// room and path buttons pass null and get no Text. The popup buttons pass an empty string and
    /// still get one.
    /// </summary>
    static Button button(string name, Transform parent, string label, UnityAction onClick)
    {
        GameObject go = ui(name, parent);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        b.onClick.AddListener(onClick);
        if (label != null) text(name + "Label", go.transform, label);
        return b;
    }

    /// <summary>
    /// A null group leaves the toggle on its own, as with SelectToggle, while the three stone
    /// toggles share one group.
    /// </summary>
    static Toggle toggle(string name, Transform parent, ToggleGroup group)
    {
        Toggle t = ui<Toggle>(name, parent);
        t.group = group;
        return t;
    }

    static Slider slider(string name, Transform parent)
    {
        Slider s = ui<Slider>(name, parent);
        s.maxValue = 100;
        return s;
    }

    /// <summary>
    /// The object is built with the given components and handed to EngineHost.makePrefab. What that
    /// call returns is what callers keep and set up.
    /// </summary>
    static GameObject prefab(string name, params System.Type[] components)
    {
        return EngineHost.makePrefab(new GameObject(name, components));
    }

    /// <summary>
    /// The start button's click runs TitleManager.startButtonFunction, which loads the Multi scene.
    /// </summary>
    static void buildTitle()
    {
        TitleManager title = new GameObject("TitleManager").AddComponent<TitleManager>();
        Canvas c = canvas("TitleUI");
        text("TitleText", c.transform, "DINOSAUR BOARD GAME");
        button("StartButton", c.transform, "START", title.startButtonFunction);
    }

    static void buildMulti()
    {
        GameObject nm = new GameObject("NetworkManager");
        nm.AddComponent<NetworkManager>();
        MyNetworkDiscovery discovery = nm.AddComponent<MyNetworkDiscovery>();
        // PhotonNetwork.invoke finds an RPC's target by viewID, so a [PunRPC] method on any
        // component of this object receives the RPCs sent with view 1.
        nm.AddComponent<PhotonView>().viewID = 1;
        NetworkManagerHUD_Custom hud = nm.AddComponent<NetworkManagerHUD_Custom>();
        hud.discovery = discovery;

        Transform c = canvas("MultiUI").transform;
        hud.selectRoomTitleText = text("SelectRoomTitleText", c, "SELECT MODE");
        hud.connectStatusText = text("ConnectStatusText", c, string.Empty);
        hud.multiDebugText = text("MultiDebugText", c, string.Empty);
        hud.modePanel = ui("ModePanel", c);
        button("SinglePlayButton", hud.modePanel.transform, "SINGLE PLAY", hud.singlePlayButtonFunction);
        button("MultiPlayButton", hud.modePanel.transform, "MULTI PLAY", hud.multiPlayButtonFunction);
        hud.roomPanel1 = ui("RoomPanel1", c);
        hud.roomPanel2 = ui("RoomPanel2", c);
        // off the screen until the lobby is joined
        hud.roomPanel1.transform.localPosition = new Vector3(2000, 100, 0);
        hud.roomPanel2.transform.localPosition = new Vector3(4000, 100, 0);
        // n counts from 1, so the buttons are Room1 upward, have no label, and call
        // roomButtonFunction with their own 1-based number. With a count of 8, rooms 1 to 4 go on
        // RoomPanel1 and 5 to 8 on RoomPanel2. With 7, the integer division gives 3, so the first
        // panel holds only three.
        hud.RoomButtons = Enumerable.Range(1, Globals.MAX_PHOTON_ROOM_COUNT).Select(n =>
            button("Room" + n, (n <= Globals.MAX_PHOTON_ROOM_COUNT / 2 ? hud.roomPanel1 : hud.roomPanel2).transform, null, () => hud.roomButtonFunction(n))).ToArray();
        // These two arrows sit on the canvas itself, not on a room panel, so moving the panels
        // leaves them in place.
        hud.RoomPanelRightButton = button("RoomPanelRightButton", c, ">", hud.roomPanelRightButton);
        hud.RoomPanelLeftButton = button("RoomPanelLeftButton", c, "<", hud.roomPanelLeftButton);
    }

    static void buildManage()
    {
        Transform c = canvas("ManageUI").transform;
        DinoManager dm = new GameObject("DinoManager").AddComponent<DinoManager>();
        dm.dinoImage = ui<Image>("DinoImage", c);
        dm.dinoName = text("DinoName", c, "NAME");
        dm.attackSlider = slider("AttackSlider", c);
        dm.magicSlider = slider("MagicSlider", c);
        dm.defenseSlider = slider("DefenseSlider", c);
        dm.selectToggle = toggle("SelectToggle", c, null);
        // The listener drops the new value, so selectToggleFunction runs on every change, whether
        // the toggle turns on or off.
        dm.selectToggle.onValueChanged.AddListener(on => dm.selectToggleFunction());
        // The three selection markers, SelectedImage1 to 3, are white with alpha 0, so they start
        // invisible.
        dm.selectedImages = Enumerable.Range(1, 3).Select(n =>
        {
            Image image = ui<Image>("SelectedImage" + n, c);
            image.color = new Color(1, 1, 1, 0);
            return image;
        }).ToArray();
        button("BackButton", c, "<", dm.backButtonFunction);
        button("NextButton", c, ">", dm.nextButtonFunction);
        dm.goButton = button("GoButton", c, "GO", dm.goButtonFunction);
        dm.multiWaitImage = ui<Image>("MultiWaitImage", c);
        ToggleGroup stones = ui<ToggleGroup>("StoneToggles", c);
        dm.fourStoneToggle = toggle("FourStoneToggle", stones.transform, stones);
        dm.sixStoneToggle = toggle("SixStoneToggle", stones.transform, stones);
        dm.eightStoneToggle = toggle("EightStoneToggle", stones.transform, stones);
        // This is set after all three toggles have joined the group, which makes six stones the
        // starting choice.
        dm.sixStoneToggle.isOn = true;
    }

    static void buildPlay()
    {
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.mainCamera = new GameObject("Main Camera").AddComponent<Camera>();
        gm.playGround = new GameObject("PlayGround");
        // DinoModels and GroundCursors get no component and no field, so only a lookup by name
        // reaches them.
        new GameObject("DinoModels");
        new GameObject("GroundCursors");
        new GameObject("FPSDisplay").AddComponent<FPSDisplayScript>().textStyle = new GUIStyle();
        gm.pointSound = new AudioClip { name = "point" };
        gm.mainTrexRoar = new AudioClip { name = "roar" };
        gm.rockFallSound = new AudioClip { name = "rockfall" };
        gm.lightSound = new AudioClip { name = "lightning" };
        gm.fireSound = new AudioClip { name = "fire" };

        gm.playUI = canvas("PlayUI");
        Transform p = gm.playUI.transform;
        gm.playDebugText = text("PlayDebugText", p, string.Empty);
        gm.clockText = text("ClockText", p, "0");
        gm.stoneCountText = text("StoneCountText", p, "STONES");
        // ManaCount sits on the stone count text and gets the point label prefab that it shows for
        // points won.
        gm.stoneCountText.gameObject.AddComponent<ManaCount>().PointLabelPrefab = pointLabelPrefab();
        gm.invtStoneCountText = text("InvtStoneCountText", p, "0");
        gm.myPlayerInfoText = text("MyPlayerInfoText", p, string.Empty);
        gm.opPlayerInfoText = text("OpPlayerInfoText", p, string.Empty);
        gm.leftDinoImage = ui<RawImage>("LeftDinoImage", p);
        gm.rightDinoImage = ui<RawImage>("RightDinoImage", p);
        button("SurrenderButton", p, "SURRENDER", gm.surrenderButtonFunc);

        gm.compassUI = canvas("CompassUI");
        Transform cp = gm.compassUI.transform;
        gm.arrowImage = ui<Image>("Arrow", cp);
        gm.arrowImage.gameObject.AddComponent<Animator>();
        // Path buttons count from 0, unlike the room and dino names: PathButton0 calls
        // pathButtonFunction(0).
        gm.pathButtons = Enumerable.Range(0, Globals.MAX_PATH_BUTTON_COUNT).Select(i =>
        {
            Button b = button("PathButton" + i, cp, null, () => gm.pathButtonFunction(i));
            b.gameObject.AddComponent<Animator>();
            return b;
        }).ToArray();
        gm.compassButton = button("CompassButton", cp, "SPIN", gm.compassButtonFunction);
        gm.passButton = button("PassButton", cp, "PASS", gm.passButtonFunc);

        gm.popUpUI = canvas("PopUpUI");
        gm.popUpUI.gameObject.AddComponent<Animator>();
        Transform pp = gm.popUpUI.transform;
        // The popup title and buttons go into no GameManager field; only their names and the two
        // button callbacks link them to it.
        text("PopupTitle", pp, string.Empty);
        button("PopupFirstButton", pp, string.Empty, gm.popupFirstButtonFunction);
        button("PopupSecondButton", pp, string.Empty, gm.popupSecondButtonFunction);

        // One slider object, with Background, Fill and PowerIcon images as children, is shared by
        // every dino prefab through HPBar.HPBarSlider.
        GameObject hpSlider = prefab("HPBarSlider", typeof(RectTransform), typeof(Slider));
        hpSlider.GetComponent<Slider>().maxValue = 100;
        foreach (string part in new[] { "Background", "Fill", "PowerIcon" }) ui<Image>(part, hpSlider.transform);
        gm.DinoPrefabs = Enumerable.Range(1, Globals.MAX_DINO_COUNT).Select(n =>
        {
            GameObject dino = prefab("Dino" + n, typeof(DinoAction), typeof(HPBar), typeof(Animation));
            dino.GetComponent<HPBar>().HPBarSlider = hpSlider;
            return dino;
        }).ToArray();
        // Each cursor carries GroundCursor, whose OnMouseDown hands the cursor's name to
        // GameManager.cursorTouchedFunction.
        gm.attackCursorPrefab = prefab("AttackCursor", typeof(GroundCursor));
        gm.moveCursorPrefab = prefab("MoveCursor", typeof(GroundCursor));
        gm.magicCursorPrefab = prefab("MagicCursor", typeof(GroundCursor));
        // Only the fire effect carries MoveFireAttack, which flies it from startPos to endPos.
        gm.FireWorkPrefab = prefab("FireWork", typeof(MoveFireAttack), typeof(Destroyer));
        gm.LighteningPrefab = prefab("Lightening", typeof(Destroyer));
        gm.RockFallPrefab = prefab("RockFall", typeof(Destroyer));
        foreach (GameObject effect in new[] { gm.FireWorkPrefab, gm.LighteningPrefab, gm.RockFallPrefab }) effect.GetComponent<Destroyer>().destroyTime = 3;
    }

    static GameObject pointLabelPrefab()
    {
        // Text shares the object with PointLabelEffect because SetEffect writes "+point" through
        // GetComponent<Text>() on its own object.
        GameObject label = prefab("PointLabel", typeof(RectTransform), typeof(Text), typeof(PointLabelEffect), typeof(Destroyer));
        // Point labels get a destroyTime of 2, against 3 for the three magic effects.
        label.GetComponent<Destroyer>().destroyTime = 2;
        return label;
    }
}
