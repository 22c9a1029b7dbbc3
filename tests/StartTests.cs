/*
 * Boots the game into chosen start levels and drives chapter loading, restarts, level completion,
 * the main menu and floor walking. It checks loaded scenes, chapter and level singletons, system
 * events, analytics and drawn fade rectangles. Watch records system events from the moment it
 * subscribes, and Of filters that record by type. Walk presses and clicks the chapter floor, then
 * runs three seconds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using Xunit;
using E = EventManager.SystemEventType;
using F = Flash.FlashType;

public class StartTests
{
    /// <summary>
    /// Records the first Time.time at which LevelUI reports shown. Update treats 0 as unset, so
    /// tests reset shown before booting.
    /// </summary>
    class Probe : MonoBehaviour
    {
        public static float shown;
        void Update() { if (shown == 0 && LevelUI.instance.shown) shown = Time.time; }
    }

    static List<(E t, object d)> seen;

    static void Watch()
    {
        seen = new List<(E, object)>();
        EventManager.OnSystemEvent += (t, d) => seen.Add((t, d));
    }

    static List<object> Of(E t) => seen.Where(s => s.t == t).Select(s => s.d).ToList();

    /// <summary>
    /// Matches an analytics event with this name whose data holds version 1.
    /// </summary>
    static bool Tracked(string name) => Analytics.events.Any(e => e.name == name && (int)e.data["version"] == 1);

    static string[] Scenes() => Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount).Select(i => UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name).ToArray();

    /// <summary>
    /// Presses the floor at p and clicks at click, or at p when click is null.
    /// </summary>
    static void Walk(Vector3 p, Vector3? click = null)
    {
        var d = new PointerEventData(EventSystem.current);
        d.pointerCurrentRaycast.worldPosition = p;
        Chapter.instance.FloorDown(d);
        if (click != null)
            d = new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { worldPosition = click.Value } };
        Chapter.instance.FloorClicked(d);
        Engine.Run(3f);
    }

    [Fact]
    public void HostStartsTheStartLevelsChapterAndLevel()
    {
        Probe.shown = 0;
        // Watch runs in the boot callback so events fired during boot are caught. The asserts map
        // start level 5 to Chapter02's second level.
        Level level = Game.Boot(5, null, l => { Watch(); new GameObject("P").AddComponent<Probe>(); });

        Assert.Equal(new[] { "Main", "Chapter02" }, Scenes());
        Assert.Equal(2, Chapter.instance.id);
        Assert.Same(Game.chapter, Chapter.playChapter);
        Assert.Same(Game.chapter.levels[1], level);
        Assert.True(Game.chapter.content.activeSelf);
        Assert.Equal(2, Of(E.ChapterLoaded).Single());
        Assert.Same(Game.chapter, Of(E.ChapterInited).Single());
        Assert.Same(Game.chapter, Of(E.ChapterSwitched).Single());
        Assert.Empty(Of(E.StartFlash));
        Assert.True(Tracked("LevelStart_5"));
        Assert.InRange(Probe.shown, 0.22f, 0.3f);
    }

    [Fact]
    public void StartLevelReloadsTheChapterBehindAFade()
    {
        Game.Boot();
        Chapter old = Game.chapter;
        Watch();
        Assert.Empty(GUI.drawn);

        // For chapter 1, level 2, a full-screen rectangle at alpha 0.875 is drawn after 0.1
        // seconds while the old chapter still exists. After two seconds a Reload flash has passed
        // and the old chapter is destroyed.
        ChapterManager.instance.StartLevel(1, 2);
        Engine.Step(0.1f);
        Assert.Equal(0.875f, GUI.drawn.Single().color.a, 3);
        Assert.Equal(new Rect(0, 0, Screen.width, Screen.height), GUI.drawn[0].rect);
        Assert.True(old);
        Engine.Run(2f);

        Assert.Equal(F.Reload, Of(E.FlashIn)[0]);
        Assert.False(old);
        Assert.NotSame(old, Game.chapter);
        Assert.Same(Game.chapter.levels[1], Level.instance);
        Assert.True(Tracked("LevelStart_2"));
        // The earlier level stays shown and reports the pointer as over UI.
        Assert.True(Game.chapter.levels[0].gameObject.activeSelf);
        Assert.True(Game.chapter.levels[0].IsPointerOverUIObject());
        Assert.Equal(new[] { "Main", "Chapter01" }, Scenes());
        Assert.Empty(GUI.drawn);
    }

    [Fact]
    public void LoadChapterFadesAcrossAndUnloadsUnneededScenes()
    {
        Game.Boot();
        ChapterManager cm = ChapterManager.instance;
        Chapter one = Game.chapter;
        Watch();

        // The second request comes while the first is under way. Chapter03 never loads, and one
        // flash in and one flash out are seen.
        cm.LoadChapter(2);
        cm.LoadChapter(3);
        Engine.Run(2f);
        Chapter two = Game.chapter;
        Assert.Equal(new[] { "Main", "Chapter01", "Chapter02" }, Scenes());
        Assert.Same(two, Chapter.instance);
        Assert.False(one.content.activeSelf);
        Assert.Equal(new[] { E.FlashIn, E.FlashOut }, seen.Select(s => s.t).Where(t => t == E.FlashIn || t == E.FlashOut));

        seen.Clear();
        // Returning to the still-loaded chapter one destroys chapter two and unloads its scene,
        // while Game.chapter keeps the destroyed reference.
        cm.LoadChapter(1);
        Engine.Run(2f);
        Assert.Same(two, Game.chapter);
        Assert.False(two);
        Assert.Same(one, Chapter.instance);
        Assert.True(one.content.activeSelf);
        Assert.Equal(new[] { "Main", "Chapter01" }, Scenes());
        Assert.Equal(F.LoadChapter, Of(E.FlashIn).Single());
        Assert.Single(Of(E.FlashOut));
    }

    [Fact]
    public void CompletedLevelGoesToLevelSelectAndBack()
    {
        Level level = Game.Boot();
        Chapter ch = Game.chapter;
        level.levelLocation = Game.Add<Transform>("Loc", level);
        GameObject obj = new GameObject("T");
        ch.tansitionObjects = new[] { new Chapter.ObjectState() };
        ch.tansitionObjects[0].SetData(obj, false);
        Touchable key = Game.Piece<Touchable>("key", level);
        key.touchableType = Touchable.TouchableType.Pickable;
        key.itemId = "Key";
        Watch();

        // Completion is tracked after one step, but level select opens only after 0.5 seconds. The
        // chapter is then inactive, the camera on the level location and the transition object
        // hidden, with ambience and looping wind playing and key taps ignored.
        level.LevelComplete();
        Engine.Step();
        Assert.True(Tracked("LevelComplete_1"));
        Assert.Empty(Of(E.OpenLevelSelect));
        Engine.Run(0.5f);
        Assert.Single(Of(E.OpenLevelSelect));
        Assert.Equal(1, ch.levelOnFocus);
        Assert.False(ch.active);
        Assert.Same(level.levelLocation, ch.gameCamera.target);
        Assert.False(obj.activeSelf);
        AudioSource[] src = Sounds.instance.gameObject.GetComponents<AudioSource>();
        Assert.Contains(src, s => s.isPlaying && s.clip?.name == "ambience" && s.volume == ch.ambineceMusicVolume);
        Assert.Contains(src, s => s.isPlaying && s.loop && s.clip?.name == "wind");
        Game.Tap(key);
        Assert.Equal(-1, Inventory.instance.GetSlotPositionOfType("Key"));

        // The flash out comes between 1 and 1.5 seconds. After it the chapter, player camera,
        // transition object and key pickup work again.
        EventManager.FireSystemEvent(E.BackToGame);
        Flash.instance.StartFlash(F.BackToGame);
        Engine.Run(1f);
        Assert.Empty(Of(E.FlashOut));
        Assert.Single(GUI.drawn);
        Engine.Run(0.5f);
        Assert.Equal(F.BackToGame, Of(E.FlashOut).Single());
        Assert.True(ch.active);
        Assert.Same(ch.player.transform, ch.gameCamera.target);
        Assert.True(obj.activeSelf);
        Assert.Same(level, Level.instance);
        Game.Tap(key);
        Assert.Equal(0, Inventory.instance.GetSlotPositionOfType("Key"));
    }

    [Fact]
    public void OpenMainMenuPausesAndReloadsWithoutALevel()
    {
        Level level = Game.Boot();
        Chapter old = Game.chapter;

        // The menu blocks the level's input and deactivates the chapter at once. After two seconds
        // the chapter is reloaded at level 0 with every level hidden, and only the boot's
        // LevelStart is tracked.
        EventManager.FireSystemEvent(E.OpenMainMenu);
        Assert.True(level.IsPointerOverUIObject());
        Assert.False(old.active);
        Engine.Run(2f);

        Chapter ch = Game.chapter;
        Assert.False(old);
        Assert.Equal(0, ch.level);
        Assert.All(ch.levels, l => Assert.False(l.gameObject.activeSelf));
        Assert.Single(Analytics.events, e => e.name.StartsWith("LevelStart"));

        // A second menu request while already at level 0 keeps the same chapter alive.
        EventManager.FireSystemEvent(E.OpenMainMenu);
        Engine.Run(2f);
        Assert.Same(ch, Game.chapter);
        Assert.True(ch);
    }

    [Fact]
    public void FloorClickWalksThePlayerToThePressedPoint()
    {
        Game.Boot();
        // Pressed at (4, 0, 2) but clicked at (9, 0, 9), the player ends at the pressed point.
        Walk(new Vector3(4, 0, 2), new Vector3(9, 0, 9));
        Assert.Equal(new Vector3(4, 0, 2), Game.chapter.player.transform.position);
    }

    [Fact]
    public void FloorClickUsesItsOwnPointOnceAndNotWhileInactive()
    {
        Level level = Game.Boot();
        // After a press-and-click walk, a click with no new press uses its own point. With the
        // level inactive, a walk moves nothing.
        Walk(new Vector3(4, 0, 2));
        var d = new PointerEventData(EventSystem.current);
        d.pointerCurrentRaycast.worldPosition = new Vector3(-3, 0, 1);
        Chapter.instance.FloorClicked(d);
        Engine.Run(3f);
        Assert.Equal(new Vector3(-3, 0, 1), Game.chapter.player.transform.position);

        level.Activate(false);
        Walk(new Vector3(5, 0, 5));
        Assert.Equal(new Vector3(-3, 0, 1), Game.chapter.player.transform.position);
    }

    [Fact]
    public void Chapter03Level3TurnsTheWorldAndBuildsNavigation()
    {
        MeshRenderer r = null;
        // Level 9 is Chapter03's third level. The world turns to (180, 90, 0), nav data is cleared
        // once and only that level's floor surface is built; the callback's renderer ends
        // disabled.
        Game.Boot(9, null, l => r = l.floor[0].AddComponent<MeshRenderer>());
        Chapter ch = Game.chapter;

        Assert.True(Quaternion.Angle(Quaternion.Euler(180, 90, 0), ((Chapter03)ch).world.transform.rotation) < 0.01f);
        Assert.Equal(1, NavMesh.removeAllCount);
        Assert.Equal(1, ch.levels[2].floor[0].GetComponent<NavMeshSurface>().buildCount);
        Assert.Equal(0, ch.levels[0].floor[0].GetComponent<NavMeshSurface>().buildCount);
        Assert.False(r.enabled);
        Assert.True(ch.levels[2].floor[0].activeSelf);
    }

    [Fact]
    public void Chapter01Level3CompletesTheEarlierLevels()
    {
        // A Puzzle goes under each of the first two levels during boot. Starting at level 3 must
        // complete both and leave those levels shown with input blocked.
        Level level = Game.Boot(3, null, l => { for (int i = 0; i < 2; i++) Game.Add<Puzzle>("P", Game.chapter.levels[i]); });

        for (int i = 0; i < 2; i++)
        {
            Level l = Game.chapter.levels[i];
            Assert.True(l.gameObject.activeSelf);
            Assert.True(l.IsPointerOverUIObject());
            Assert.True(l.GetComponentsInChildren<Puzzle>(true).Single().isComplete);
        }
        Assert.Same(level, Level.instance);
        Assert.True(LevelUI.instance.overlays[1].activeSelf);
    }
}
