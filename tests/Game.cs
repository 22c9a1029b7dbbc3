using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The engine and the game keep static state, so tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the game's scenes in code, as the scene files would, and starts the game through
/// Main as the host does. Shared by all tests.
/// </summary>
static class Game
{
    public static readonly string[] Clips = { "Click", "Woosh", "whooshFast", "GiveObject", "dogbark", "uiBeep2", "stoneImpact", "ambience", "wind" };

    public static Chapter chapter;

    /// <summary>
    /// Clears the engine and the game's statics, registers Main (build index 0) and the chapter
    /// of startLevel with three levels (the played one of type levelType), starts Main and runs
    /// until the start level plays.
    /// </summary>
    public static Level Boot(int startLevel = 1, Type levelType = null, Action<Level> fill = null)
    {
        Engine.Reset();
        foreach (string name in new[] { "OnSystemEvent", "OnInventoryEvent", "OnPuzzleEvent" })
            typeof(EventManager).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        AnalyticsManager.data = null;
        ChapterManager.inited = false;
        Level.instance = null;
        Gestures.Enable(false);

        int chapterId = ChapterManager.GetChapterFromLevel(startLevel);
        Engine.RegisterScene(0, "Main", () => BuildMain(startLevel));
        for (int c = 1; c <= 5; c++)
        {
            int id = c;
            Engine.RegisterScene(c, "Chapter0" + c, () => BuildChapter(id, id == chapterId ? startLevel : -1, levelType, fill));
        }

        Engine.LoadScene(0);
        Engine.Run(0.5f);
        return Level.instance;
    }

    public static void BuildMain(int startLevel)
    {
        Add<Camera>("MainCamera", null, new Vector3(0, 0, -10));
        Add<EventSystem>("EventSystem");

        Main main = Add<Main>("Main");
        main.startLevel = startLevel;
        main.settings.fadeMaterial = new Material { name = "fade" };
        main.settings.litMaterial = new Material { name = "lit" };
        main.settings.defaultMaterial = new Material { name = "default" };
        main.flash = Add<Flash>("Flash");
        main.flash.fadeOutTexture = new Texture2D(1, 1);
        main.chapterManager = Add<ChapterManager>("ChapterManager");
        main.chapterManager.flash = main.flash;

        Add<Inventory>("Inventory", null, new Vector3(1800, 900, 0));
        Sounds sounds = Add<Sounds>("Sounds");
        sounds.clips = Array.ConvertAll(Clips, clip => AudioClip.Create(clip, 1, 1, 44100, false));

        LevelUI ui = Add<LevelUI>("LevelUI");
        ui.hud = Add<RectTransform>("Hud", ui.transform);
        ui.overlays = new[] { new GameObject("Overlay0"), new GameObject("Overlay1") };
        ui.message = Add<Text>("Message", ui.hud);
        ui.collectAllBox = Add<CollectAllBox>("CollectAll", ui.hud);
        ui.collectAllBox.mask = Add<RectTransform>("Mask", ui.collectAllBox.transform);
        ui.collectAllBox.textbox = Add<Text>("CollectAllText", ui.collectAllBox.mask);
    }

    public static void BuildChapter(int id, int startLevel, Type levelType, Action<Level> fill)
    {
        GameObject root = new GameObject("Chapter0" + id);
        chapter = (Chapter)root.AddComponent(id == 1 ? typeof(Chapter01) : id == 3 ? typeof(Chapter03) : typeof(Chapter));
        chapter.id = id;
        chapter.content = new GameObject("Content");
        chapter.content.transform.parent = root.transform;
        if (chapter is Chapter03)
            ((Chapter03)chapter).world = chapter.content;
        chapter.ambientSounds = new[] { "wind" };
        chapter.ambienceMusic = "ambience";

        chapter.player = new GameObject("Player");
        chapter.player.transform.parent = chapter.content.transform;
        chapter.player.AddComponent<NavMeshAgent>();
        chapter.player.AddComponent<PlayerMovement>();
        chapter.gameCamera = Add<GameCamera>("GameCamera", root.transform);
        chapter.gameCamera.gameObject.AddComponent<Camera>();

        chapter.levels = new Level[3];
        for (int i = 0; i < 3; i++)
        {
            int levelId = (id - 1) * 3 + i + 1;
            GameObject levelObject = new GameObject("Level" + levelId);
            levelObject.transform.parent = chapter.content.transform;
            Level level = (Level)levelObject.AddComponent(levelId == startLevel && levelType != null ? levelType : typeof(Level));
            level.id = levelId;
            level.outro = Add<Transform>("Outro", levelObject.transform).gameObject;
            level.outro.SetActive(false);
            level.floor = new[] { new GameObject("Floor" + levelId) };
            level.floor[0].AddComponent<NavMeshSurface>();
            level.floor[0].transform.parent = levelObject.transform;
            chapter.levels[i] = level;
            if (levelId == startLevel && fill != null)
                fill(level);
        }
    }

    /// <summary>
    /// A new object named name under parent, at a local position, with a T.
    /// </summary>
    public static T Add<T>(string name, Component parent = null, Vector3 position = default(Vector3)) where T : Component
    {
        GameObject obj = new GameObject(name);
        if (parent != null)
            obj.transform.parent = parent.transform;
        obj.transform.localPosition = position;
        return obj.GetComponent<T>() ?? obj.AddComponent<T>();
    }

    /// <summary>
    /// A piece listening to nothing but the given receivers, started by one frame.
    /// </summary>
    public static T Piece<T>(string id, Component parent, params Component[] listeners) where T : BaseComponent
    {
        T piece = Add<T>(id, parent);
        piece.componentId = id;
        piece.listeners = Array.ConvertAll(listeners, listener => listener.gameObject);
        Engine.Step();
        return piece;
    }

    /// <summary>
    /// Press and release as a player's tap, then one frame.
    /// </summary>
    public static void Tap(Component target)
    {
        Engine.Press(target.gameObject);
        Engine.Release(target.gameObject);
        Engine.Step();
    }
}

/// <summary>
/// A listener that keeps every event it receives.
/// </summary>
class Recorder : MonoBehaviour, IComponentEventReceiver
{
    public List<(BaseComponent.ComponentEventType t, object v)> e = new List<(BaseComponent.ComponentEventType t, object v)>();

    public List<BaseComponent.ComponentEventType> types { get { return e.ConvertAll(x => x.t); } }

    public void ReceiveComponentEvent(BaseComponent c, BaseComponent.ComponentEventType t, object v) { e.Add((t, v)); }
}
