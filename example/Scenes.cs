// Example host: each scene the game names, built in code in its plainest form, with the values and
// references the Inspector would hold. Blank sprites and clips stand where art would be.
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

/// <summary>
/// Holds one builder per scene name, plus Persistent. Each builder makes plain objects, adds the
/// game's components and fills the fields those components read, standing in for what a scene file
/// would hold.
/// </summary>
public static class Scenes
{
    // Persistent parts that scene objects are wired to.
    private static MapController map;
    /// <summary>
    /// Both are set only by Persistent. The scene listeners read them when they fire, not when they
    /// are built, so Persistent must have run before any door or the Bandit scene's third speaker
    /// is used.
    /// </summary>
    private static BanditDialogue bandits;

    public static void Register()
    {
        // The keys are the names given to SceneManager.LoadScene. The map's places use House, Shop
        // and Bandit as scene names, so those three must stay registered under exactly these keys.
        EngineLoop.Scenes["Menu"] = Menu;
        EngineLoop.Scenes["Cutscene"] = Cutscene;
        EngineLoop.Scenes["Funeral"] = Funeral;
        EngineLoop.Scenes["House"] = House;
        EngineLoop.Scenes["Shop"] = Shop;
        EngineLoop.Scenes["Bandit"] = Bandit;
        // Each closing scene is only a canvas with a single title line.
        EngineLoop.Scenes["Credits"] = () => Text(Canvas("Credits"), "Title", "Thanks for playing.");
        EngineLoop.Scenes["GoodEnding"] = () => Text(Canvas("GoodEnding"), "Title", "The debt is paid. You are free.");
        EngineLoop.Scenes["BadEnding"] = () => Text(Canvas("BadEnding"), "Title", "Pedro's men closed in.");
        EngineLoop.Scenes["DropdownSample"] = DropdownSampleScene;
    }

    // ── Building blocks ─────────────────────────────────────────

    private static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f)
    {
        var go = new GameObject(name);
        // Parenting happens before the position is set, so x and y are world coordinates rather
        // than offsets from the parent.
        if (parent != null) go.transform.SetParent(parent);
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    private static T Add<T>(string name, Transform parent = null) where T : Component
        => Obj(name, parent).AddComponent<T>();

    /// <summary>
    /// The object gets a Canvas suffix, so Canvas("Menu") makes an object named MenuCanvas.
    /// </summary>
    private static Transform Canvas(string name) => Add<Canvas>(name + "Canvas").transform;

    private static TMP_Text Text(Transform parent, string name, string text = "")
    {
        TMP_Text t = Add<TextMeshProUGUI>(name, parent);
        t.text = text;
        return t;
    }

    private static Button Btn(Transform parent, string name)
    {
        Button b = Add<Button>(name, parent);
        // The button's name doubles as the text of its Label child, which is what Host's press and
        // show commands match: a button made as "New Game" is pressed with "press New Game".
        Text(b.transform, "Label", name);
        return b;
    }

    /// <summary>
    /// Returns the same object, so a part can be hidden inline while it is being assigned.
    /// </summary>
    private static GameObject Hidden(GameObject go) { go.SetActive(false); return go; }

    private static Sprite[] Sprites(params string[] names)
    {
        var sprites = new Sprite[names.Length];
        for (int i = 0; i < names.Length; i++) sprites[i] = new Sprite(names[i]);
        return sprites;
    }

    private static void Set(object target, string field, object value)
        => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                 .SetValue(target, value);

    private static void SpawnPoint(float x, float y) => Obj("SpawnPoint", null, x, y).tag = "SpawnPoint";

    private static void Wall(float x, float y, float width, float height)
    {
        GameObject wall = Obj("Wall", null, x, y);
        wall.AddComponent<SpriteRenderer>().sprite = new Sprite("wall");
        // The collider's size is in world units centred on the wall: width 1 and height 5 at (2,
        // 0) spans x from 1.5 to 2.5 and y from -2.5 to 2.5.
        wall.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
    }

    private static InteractableObject Thing(string name, float x, float y)
    {
        GameObject go = Obj(name, null, x, y);
        go.AddComponent<SpriteRenderer>().sprite = new Sprite(name);
        // Every interactable gets a one-by-one box collider at its position, with a sprite named
        // after it.
        go.AddComponent<BoxCollider2D>().size = Vector2.one;
        var io = go.AddComponent<InteractableObject>();
        io.objectName = name;
        return io;
    }

    private static InteractableObject Npc(string name, float x, float y)
    {
        InteractableObject io = Thing(name, x, y);
        var npc = io.gameObject.AddComponent<NPCDialogue>();
        // Each speaker gets its own typing clip, named after the speaker.
        npc.typingClip = new AudioClip(name + " voice");
        // Interacting with the object starts its dialogue.
        io.OnInteract.AddListener(npc.StartDialogue);
        return io;
    }

    /// <summary>
    /// A list panel with a close button and an inactive template row that the controller copies.
    /// </summary>
    private static Transform ListPanel(Transform canvas, string name, out Transform content, out Button close)
    {
        // The panel starts hidden. Its title, rows holder and close button sit under it, and the
        // out parameters hand the holder and button straight to the controller's fields.
        Transform panel = Hidden(Obj(name, canvas)).transform;
        Text(panel, "Title", name);
        content = Obj(name + " rows", panel).transform;
        close = Btn(panel, "Close");
        return panel;
    }

    private static T Row<T>(Transform canvas, string name) where T : Component
        => Hidden(Obj(name, canvas)).AddComponent<T>();

    // ── Kept across scenes ──────────────────────────────────────

    public static void Persistent()
    {
        Add<SaveSystem>("SaveSystem");
        Add<PlayerStats>("PlayerStats");

        var audio = Add<AudioManager>("AudioManager");
        // Every public AudioClip field gets a blank clip named after the field: five seconds long
        // for names beginning with "travel" and one second for the rest, so travelWalk lasts 5 and
        // fridgeOpen lasts 1.
        foreach (FieldInfo f in typeof(AudioManager).GetFields())
            if (f.FieldType == typeof(AudioClip)) f.SetValue(audio, new AudioClip(f.Name, f.Name.StartsWith("travel") ? 5f : 1f));
        audio.sceneMusic.Add(new SceneMusic { sceneName = "Menu", clip = new AudioClip("menu theme", 60f) });
        // The House entry sets a volume of 0.8 and a one-second delay; the Menu entry sets
        // neither.
        audio.sceneMusic.Add(new SceneMusic { sceneName = "House", clip = new AudioClip("house theme", 60f), volume = 0.8f, delay = 1f });
        audio.silentScenes.AddRange(new[] { "Funeral", "BadEnding" });

        Add<PerkManager>("PerkManager");
        Add<HomeUpgradeManager>("HomeUpgradeManager");
        Add<FoodDatabase>("FoodDatabase").foodSprites = Sprites("banana", "pepsi", "croissant", "pizza", "cake", "steak");
        Add<FoodInventory>("FoodInventory");
        Add<RandomEventData>("RandomEventData");
        // Kept in a static field so the Bandit scene can wire its speaker to it.
        bandits = Add<BanditDialogue>("BanditDialogue");
        bandits.typingClip = new AudioClip("pedro typing");
        bandits.playerVoiceClip = new AudioClip("player voice");

        // Dialogue window
        Transform dc = Canvas("Dialogue");
        var dialogue = dc.gameObject.AddComponent<DialogueUIController>();
        // All the dialogue window's parts sit under one canvas made here. The click indicator is a
        // text, stored as its GameObject.
        dialogue.dialoguePanel = Obj("DialoguePanel", dc);
        Transform dp = dialogue.dialoguePanel.transform;
        dialogue.speakerNameText = Text(dp, "Speaker");
        dialogue.dialogueText = Text(dp, "Line");
        dialogue.clickIndicator = Text(dp, "ClickIndicator", "(click to go on)").gameObject;
        dialogue.choicesPanel = Obj("Choices", dp);
        dialogue.choicesContent = dialogue.choicesPanel.transform;
        // The choice button template is hidden and sits on the canvas beside the panel, not inside
        // choicesContent.
        dialogue.choiceButtonPrefab = Hidden(Btn(dc, "Choice").gameObject);
        dialogue.defaultTypingSound = new AudioClip("typing");
        dialogue.playerTypingSound = new AudioClip("player typing");
        // One speaker name is given its own clip and a pitch of 0.8.
        dialogue.speakerSounds.Add(new SpeakerSound { speakerName = "Pedro", clip = new AudioClip("pedro mumble"), pitch = 0.8f });

        // Player and camera
        GameObject player = Obj("Player");
        player.tag = "Player";
        player.AddComponent<SpriteRenderer>().sprite = new Sprite("player");
        player.AddComponent<Animator>();
        player.AddComponent<ClickToMove>();
        player.AddComponent<PlayerPersist>();

        GameObject cam = Obj("Main Camera");
        cam.tag = "MainCamera";
        // A z of -10 puts the orthographic camera in front of the z = 0 plane that every other
        // object is built on.
        cam.transform.position = new Vector3(0f, 0f, -10f);
        cam.AddComponent<Camera>().orthographic = true;
        cam.AddComponent<CameraScaler>();
        // Marked here directly, so the camera is kept across scene loads along with the other
        // persistent objects.
        Object.DontDestroyOnLoad(cam);

        // Pause menu
        Transform pc = Canvas("Pause");
        var pause = pc.gameObject.AddComponent<PauseMenu>();
        pause.pausePanel = Obj("PausePanel", pc);
        Transform pp = pause.pausePanel.transform;
        Text(pp, "Title", "Paused");
        pause.resumeButton = Btn(pp, "Resume");
        pause.settingsButton = Btn(pp, "Settings");
        pause.saveAndMainMenuButton = Btn(pp, "Save & main menu");
        pause.quitButton = Btn(pp, "Quit");
        pause.playerTransform = player.transform;

        // Settings
        Transform sc = Canvas("Settings");
        var settings = sc.gameObject.AddComponent<SettingsMenu>();
        settings.settingsPanel = Obj("SettingsPanel", sc);
        Transform sp = settings.settingsPanel.transform;
        Text(sp, "Title", "Settings");
        settings.musicSlider = Add<Slider>("Music Volume", sp);
        settings.sfxSlider = Add<Slider>("Effects Volume", sp);
        // Both volume sliders start full before SettingsMenu reads them.
        settings.musicSlider.value = settings.sfxSlider.value = 1f;
        settings.closeButton = Btn(sp, "Back");

        // Map and travel panel
        Transform mc = Canvas("Map");
        map = mc.gameObject.AddComponent<MapController>();
        map.mapPanel = Obj("MapPanel", mc);
        foreach (string place in new[] { "House", "Shop", "Bandit" })
        {
            // The object name, location name and scene name are all the same word, so one word
            // names a place in commands, on the map and as the scene to load.
            var location = Add<MapLocation>(place, map.mapPanel.transform);
            location.locationData = new LocationData { locationName = place, sceneName = place };
            location.locationImage = location.gameObject.AddComponent<Image>();
            location.hintText = Text(location.transform, "Hint");
            location.outlineObject = Hidden(Obj("Outline", location.transform));
        }
        map.closeButton = Btn(map.mapPanel.transform, "Close");
        map.travelPanel = Obj("TravelPanel", mc);
        Transform tp = map.travelPanel.transform;
        map.destinationText = Text(tp, "Destination");
        // The order must match MapController's travelTypes (walk, bike, bus, taxi), because button
        // i travels by type i.
        map.travelButtons = new[] { Btn(tp, "Walk"), Btn(tp, "Bike"), Btn(tp, "Bus"), Btn(tp, "Taxi") };

        // Random event window
        Transform ec = Canvas("Event");
        var events = ec.gameObject.AddComponent<RandomEventUIController>();
        events.eventPanel = Obj("EventPanel", ec);
        Transform ep = events.eventPanel.transform;
        events.titleText = Text(ep, "Title");
        events.descriptionText = Text(ep, "Description");
        events.choicesContent = Obj("EventChoices", ep).transform;
        events.resultText = Text(ep, "Result");
        events.closeButton = Btn(ep, "Continue");
        events.choiceButtonPrefab = Btn(ec, "EventChoice");
        // Hidden after assignment, because the field holds the Button rather than its GameObject.
        Hidden(events.choiceButtonPrefab.gameObject);
    }

    // ── Scenes ──────────────────────────────────────────────────

    private static void Menu()
    {
        Transform c = Canvas("Menu");
        Text(c, "Title", "Main Menu");
        var menu = c.gameObject.AddComponent<MainMenu>();
        // MainMenu receives its four buttons through fields; nothing is wired to them here.
        menu.newGameButton = Btn(c, "New Game");
        menu.continueButton = Btn(c, "Continue");
        menu.settingsButton = Btn(c, "Settings");
        menu.quitButton = Btn(c, "Quit");
    }

    private static void Cutscene()
    {
        var director = Add<PlayableDirector>("Timeline");
        // The timeline lasts 8 time units, and the two signals added below fall at 2 and 7 within
        // it.
        director.duration = 8;
        director.gameObject.AddComponent<CutsceneController>().director = director;

        var call = Add<NPCDialogue>("Phone call");
        // A two-node exchange: the start message points to the "news" outcome by its id.
        call.AddMessage("start", "Phone", "Hello? Is this her son?", "news");
        call.AddOutcome("news", "Phone", "I'm so sorry. There was an accident on the road.");

        var trigger = director.gameObject.AddComponent<TimelineDialogueTrigger>();
        trigger.director = director;
        trigger.npcDialogue = call;
        trigger.animatorsToKeepPlaying = new[] { Add<Animator>("Rain") };
        // The phone dialogue is triggered by the signal at time 2.
        director.AddSignal(2, trigger.TriggerDialogue);

        var loader = director.gameObject.AddComponent<TimelineSceneLoader>();
        loader.director = director;
        loader.sceneName = "Funeral";
        // The loader is set to load Funeral, delete the save on that load and stop music at time
        // 1.
        loader.deleteSaveOnLoad = true;
        loader.stopMusicAtTime = 1f;
        director.gameObject.AddComponent<TimelineReturnControl>().director = director;

        GameObject music = Obj("Cutscene music");
        var source = music.AddComponent<AudioSource>();
        source.clip = new AudioClip("rain", 30f);
        // playOnAwake is off, so the rain clip is left to DelayedMusic, which is given a start
        // delay of 2 and a stop after 4.
        source.playOnAwake = false;
        var delayed = music.AddComponent<DelayedMusic>();
        delayed.audioSource = source;
        delayed.startDelay = 2f;
        delayed.stopAfter = 4f;
        // A MusicStopper is also tied to the signal at time 7.
        director.AddSignal(7, music.AddComponent<MusicStopper>().StopMusic);
    }

    private static void Funeral()
    {
        SpawnPoint(0, -3);
        // Each mourner becomes an NPC at its own spot. The coffin is built the same way and is
        // also handed to the scene controller.
        var mourners = new (FuneralNPCType type, string name, float x, float y)[]
        {
            (FuneralNPCType.Uncle, "Uncle", -4, 1), (FuneralNPCType.UnclesWife, "Aunt Lena", -2, 2),
            (FuneralNPCType.Priest, "Priest", 0, 3), (FuneralNPCType.MumsSister, "Aunt Masha", 2, 2),
            (FuneralNPCType.Neighbour, "Neighbour", 4, 1), (FuneralNPCType.Coffin, "Coffin", 0, 1)
        };
        var scene = Add<FuneralSceneController>("FuneralSceneController");
        foreach (var m in mourners)
        {
            InteractableObject io = Npc(m.name, m.x, m.y);
            io.gameObject.AddComponent<FuneralNPCSetup>().npcType = m.type;
            if (m.type == FuneralNPCType.Coffin) scene.coffinInteractable = io;
        }
        scene.finishButton = Btn(Canvas("Funeral"), "Finish");
    }

    private static void House()
    {
        SpawnPoint(0, 0);
        // A single wall stands to the right of the spawn point.
        Wall(2, 0, 1, 5);
        Transform ui = Canvas("House");

        var fridge = Add<FridgeController>("FridgeController");
        // ListPanel's out parameters fill the fridge's itemsContent and closeButton fields
        // directly.
        fridge.fridgePanel = ListPanel(ui, "Fridge", out fridge.itemsContent, out fridge.closeButton).gameObject;
        // The same reference is both stored as itemPrefab and filled in below, so the template the
        // fridge copies already has every part.
        FoodUIItem food = fridge.itemPrefab = Row<FoodUIItem>(ui, "Food");
        food.foodNameText = Text(food.transform, "Name");
        food.countText = Text(food.transform, "Count");
        food.foodIconImage = Add<Image>("Icon", food.transform);
        food.foodStatText = Text(food.transform, "Food");
        food.energyStatText = Text(food.transform, "Energy");
        food.joyStatText = Text(food.transform, "Joy");
        food.eatButton = Btn(food.transform, "Eat");
        InteractableObject fridgeObject = Thing("Fridge", -4, 2);
        // The listener captures fridgeObject, so the fridge can end that same interaction when it
        // closes.
        fridgeObject.OnInteract.AddListener(() => fridge.OpenFridge(fridgeObject));

        var perks = Add<PerkTreeController>("PerkTreeController");
        perks.perkPanel = ListPanel(ui, "Perks", out perks.itemsContent, out perks.closeButton).gameObject;
        PerkTreeItem perk = perks.itemPrefab = Row<PerkTreeItem>(ui, "Perk");
        perk.iconImage = Add<Image>("Icon", perk.transform);
        perk.nameText = Text(perk.transform, "Name");
        perk.descText = Text(perk.transform, "Description");
        perk.costText = Text(perk.transform, "Cost");
        perk.unlockButton = Btn(perk.transform, "Unlock");
        InteractableObject perkCorner = Thing("Perk corner", 4, -3);
        perkCorner.OnInteract.AddListener(() => perks.OpenPerks(perkCorner));

        InteractableObject door = Thing("Door", 0, -5);
        // map is read when the door is used, not when the scene is built.
        door.OnInteract.AddListener(() => map.OpenMap(door));

        var upgrades = new (UpgradeType type, GameObject go)[]
        {
            (UpgradeType.Bed, Obj("Bed", null, -4, -2)), (UpgradeType.Fridge, fridgeObject.gameObject),
            (UpgradeType.TV, Obj("TV", null, -1, 3)), (UpgradeType.Plant, Obj("Plant", null, 4, 3)),
            (UpgradeType.Painting, Obj("Painting", null, 1, 4)), (UpgradeType.Humidifier, Obj("Humidifier", null, 5, 0))
        };
        foreach (var (type, go) in upgrades)
        {
            if (go.GetComponent<SpriteRenderer>() == null) go.AddComponent<SpriteRenderer>();
            var visual = go.AddComponent<HomeObjectVisual>();
            visual.upgradeType = type;
            // Three level sprites per upgrade, named after its type: for the bed, "Bed base", "Bed
            // good" and "Bed premium".
            visual.levelSprites = Sprites(type + " base", type + " good", type + " premium");
            // Only the bed and the fridge are visible before purchase; the other four are hidden
            // until bought.
            visual.hiddenUntilPurchased = type != UpgradeType.Bed && type != UpgradeType.Fridge;
        }
        Add<HomeVisualManager>("HomeVisualManager");
        // The House, Shop and Bandit scenes each get their own DebugCheats object.
        Add<DebugCheats>("DebugCheats");
    }

    private static void Shop()
    {
        SpawnPoint(0, -2);
        Transform ui = Canvas("Shop");

        var shop = Add<ShopController>("ShopController");
        shop.shopPanel = ListPanel(ui, "Food shop", out shop.itemsContent, out shop.closeButton).gameObject;
        ShopFoodItem row = shop.itemPrefab = Row<ShopFoodItem>(ui, "Food");
        row.foodNameText = Text(row.transform, "Name");
        row.foodIconImage = Add<Image>("Icon", row.transform);
        row.foodStatText = Text(row.transform, "Food");
        row.energyStatText = Text(row.transform, "Energy");
        row.joyStatText = Text(row.transform, "Joy");
        row.priceText = Text(row.transform, "Price");
        row.buyButton = Btn(row.transform, "Buy");
        InteractableObject counter = Thing("Counter", -3, 2);
        counter.OnInteract.AddListener(() => shop.OpenShop(counter));
        InteractableObject door = Thing("Door", 0, -5);
        door.OnInteract.AddListener(() => map.OpenMap(door));

        Npc("Shop worker", 3, 2).gameObject.AddComponent<UpgradeShopNPCSetup>();
        var upgrades = Add<UpgradeShopController>("UpgradeShopController");
        upgrades.shopPanel = ListPanel(ui, "Upgrades", out upgrades.itemsContent, out upgrades.closeButton).gameObject;
        UpgradeShopItem item = upgrades.itemPrefab = Row<UpgradeShopItem>(ui, "Upgrade");
        item.nameText = Text(item.transform, "Name");
        item.currentLevelText = Text(item.transform, "Level");
        item.nextBonusText = Text(item.transform, "Next");
        item.priceText = Text(item.transform, "Price");
        item.upgradeButton = Btn(item.transform, "Upgrade");

        Add<DebugCheats>("DebugCheats");
    }

    private static void Bandit()
    {
        SpawnPoint(0, -2);
        InteractableObject butch = Npc("Butch", -3, 2);
        butch.gameObject.AddComponent<ButchDialogue>();
        // From the second week Butch's lines come from a dialogue asset.
        var weekTwo = ScriptableObject.CreateInstance<DialogueAsset>();
        weekTwo.nodes.Add(new DialogueNode { id = "start", speakerName = "Butch", text = "Week two. Same deal.", type = DialogueNodeType.Outcome });
        // Registered on this speaker's NPCDialogue as the variant for week 2.
        butch.GetComponent<NPCDialogue>().dayVariants.Add(new DayVariant { onWeek = 2, dialogueAsset = weekTwo });

        Npc("Hart", 3, 2).gameObject.AddComponent<HartDialogue>();

        InteractableObject pedro = Thing("Pedro", 0, 3);
        // This speaker has no NPCDialogue. Its interaction goes to the persistent BanditDialogue
        // stored in bandits.
        pedro.OnInteract.AddListener(() => bandits.StartTalk(pedro));
        Add<DebugCheats>("DebugCheats");
    }

    private static void DropdownSampleScene()
    {
        Transform c = Canvas("Sample");
        var sample = c.gameObject.AddComponent<DropdownSample>();
        // DropdownSample's fields are filled by name through Set, which reaches non-public fields
        // too.
        Set(sample, "text", Text(c, "Result"));
        var plain = Add<TMP_Dropdown>("Dropdown", c);
        var withPlaceholder = Add<TMP_Dropdown>("Dropdown With Placeholder", c);
        // The placeholder dropdown starts at -1, while the plain one keeps its default value.
        withPlaceholder.value = -1;
        Set(sample, "dropdownWithoutPlaceholder", plain);
        Set(sample, "dropdownWithPlaceholder", withPlaceholder);
        Btn(c, "Show Values").onClick.AddListener(sample.OnButtonClick);
    }
}
