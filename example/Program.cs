/*
 * Registers builders for the Main scene (index 0) and the first chapter's scene (index 1), then
 * loads scene 0. It then drives level 1: the key is picked up, selected and used on the door, the
 * player is sent across the floor, and the exit is tapped before the level is completed. The state
 * is printed after each step. BuildChapter fills the static key, door and exit fields and Main
 * presses them, so they can be used only after the chapter scene is built.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Plays the host's part: builds the Main scene and the first chapter's scene in code, as the
/// scene files would, starts the game through Main and plays the first level as a player would.
/// </summary>
public static class Program
{
    /// <summary>
    /// Null until BuildChapter runs, and Main presses their objects, so the chapter scene has to
    /// exist before the first press.
    /// </summary>
    static Touchable key;
    static Touchable door;
    static Interactable exit;

    public static void Main()
    {
        Engine.RegisterScene(0, "Main", BuildMain);
        Engine.RegisterScene(1, "Chapter01", BuildChapter);
        EventManager.OnSystemEvent += (type, data) =>
        {
            if (type == EventManager.SystemEventType.OpenLevelSelect)
                Console.WriteLine("Level select opened");
        };

        Engine.LoadScene(0);
        Engine.Run(0.5f);
        // Level.Init is the only place that sets Level.instance, and LevelUI.Awake sets
        // LevelUI.instance, so both are read after the run rather than right after LoadScene.
        Console.WriteLine("Level started: " + Level.instance.name + ", level UI shown: " + LevelUI.instance.shown);

        Engine.Press(key.gameObject);
        Engine.Run(0.5f);
        Console.WriteLine("Inventory after the pickup: slot of Key = " + Inventory.instance.GetSlotPositionOfType("Key"));

        // The key was the first item collected, so it sits in slot 0, and selecting it makes it
        // the item reported when the door is tapped.
        Inventory.instance.SelectItem(0);
        Engine.Press(door.gameObject);
        Engine.Run(0.5f);
        Console.WriteLine("Key used on the door: slot of Key = " + Inventory.instance.GetSlotPositionOfType("Key") + ", door open = " + !door.gameObject.activeSelf);

        PointerEventData floorPoint = new PointerEventData(EventSystem.current);
        floorPoint.pointerCurrentRaycast = new RaycastResult { worldPosition = new Vector3(4, 0, 2) };
        Chapter.instance.FloorDown(floorPoint);
        Chapter.instance.FloorClicked(floorPoint);
        // The player starts at the origin, so the straight walk to (4, 0, 2) is about 4.47 units.
        // At the agent's default speed of 3.5 per second that takes about 1.3 s, well inside the 3
        // s run.
        Engine.Run(3f);
        Console.WriteLine("Player walked to " + Chapter.instance.player.transform.position);

        // Interactable acts in OnMouseUp, so it is the release that reaches Level.Interact.
        // reactionId "exit" leads through PreExit to EndLevel, which shows the outro because no
        // final view is open.
        Engine.Press(exit.gameObject);
        Engine.Release(exit.gameObject);
        Engine.Step();
        Console.WriteLine("Outro shown: " + Level.instance.outro.activeSelf);
        Level.instance.OutroHideClicked();
        Level.instance.LevelComplete();
        Engine.Run(2f);

        foreach (var sent in Analytics.events)
            Console.WriteLine("Analytics: " + sent.name + " (version " + sent.data["version"] + ")");
    }

    /// <summary>
    /// Creates a named object, parents it under parent when one is given, and returns the new
    /// component so callers can set it up in one expression.
    /// </summary>
    static T Add<T>(string name, Transform parent = null) where T : Component
    {
        GameObject obj = new GameObject(name);
        if (parent != null)
            obj.transform.parent = parent;
        return obj.AddComponent<T>();
    }

    static void BuildMain()
    {
        Add<Camera>("MainCamera").transform.position = new Vector3(0, 0, -10);
        Add<EventSystem>("EventSystem");

        global::Main main = Add<global::Main>("Main");
        main.settings.fadeMaterial = new Material();
        main.settings.litMaterial = new Material();
        main.settings.defaultMaterial = new Material();
        main.flash = Add<Flash>("Flash");
        main.flash.fadeOutTexture = new Texture2D(1, 1);
        main.chapterManager = Add<ChapterManager>("ChapterManager");
        main.chapterManager.flash = main.flash;

        Add<Inventory>("Inventory");
        Sounds sounds = Add<Sounds>("Sounds");
        // Sounds finds clips by name, so these names match the key's soundId "Click" and the
        // chapter's ambienceMusic "Music". An unmatched name would only log a warning.
        sounds.clips = new[] { AudioClip.Create("Click", 1, 1, 44100, false), AudioClip.Create("Music", 1, 1, 44100, false) };

        LevelUI ui = Add<LevelUI>("LevelUI");
        ui.hud = Add<RectTransform>("Hud", ui.transform);
        ui.overlays = new[] { new GameObject("Overlay0"), new GameObject("Overlay1") };
        ui.message = Add<Text>("Message", ui.hud);
        ui.collectAllBox = Add<CollectAllBox>("CollectAll", ui.hud);
        ui.collectAllBox.mask = Add<RectTransform>("Mask", ui.collectAllBox.transform);
        ui.collectAllBox.textbox = Add<Text>("Text", ui.collectAllBox.mask);
    }

    /// <summary>
    /// Level.Init finds its Chapter with GetComponentInParent and takes the player and game camera
    /// set here, so every level is created under the chapter's content object.
    /// </summary>
    static void BuildChapter()
    {
        Chapter01 chapter = Add<Chapter01>("Chapter01");
        chapter.id = 1;
        chapter.ambienceMusic = "Music";
        chapter.content = Add<Transform>("Content", chapter.transform).gameObject;
        chapter.player = Add<NavMeshAgent>("Player", chapter.content.transform).gameObject;
        chapter.player.AddComponent<PlayerMovement>();
        chapter.gameCamera = Add<GameCamera>("GameCamera", chapter.transform);
        chapter.gameCamera.gameObject.AddComponent<Camera>();

        // Three levels with ids 1 to 3. Each outro starts inactive so that EndLevel turning it on
        // can be seen.
        chapter.levels = new Level[3];
        for (int i = 0; i < 3; i++)
        {
            Level level = Add<Level>("Level" + (i + 1), chapter.content.transform);
            level.id = i + 1;
            level.outro = Add<Transform>("Outro", level.transform).gameObject;
            level.outro.SetActive(false);
            level.floor = new[] { Add<NavMeshSurface>("Floor", level.transform).gameObject };
            chapter.levels[i] = level;
        }

        Transform firstLevel = chapter.levels[0].transform;
        key = Add<Touchable>("key", firstLevel);
        key.touchableType = Touchable.TouchableType.Pickable;
        key.itemId = "Key";
        key.soundId = "Click";

        door = Add<Touchable>("door", firstLevel);
        door.touchableType = Touchable.TouchableType.UseTarget;
        door.itemId = "Key";
        door.targetObject = door.gameObject;
        door.activateTargetObject = false;
        door.destroyAfterAction = false;

        exit = Add<Interactable>("exit", firstLevel);
        exit.reactionId = "exit";
        chapter.levels[0].interactables = new Interactable[] { exit };
    }
}
