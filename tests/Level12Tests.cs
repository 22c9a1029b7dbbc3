/*
 * Plays level 12 through a scene built in code. Boot hands Fill to Game.Boot, which calls it while
 * building the level as a Level12, and Fill stores that level in the static L that every helper
 * reads. Fill creates the views, the interactables at their ids and the named touchables, then
 * gives each still-empty Level12 field a placeholder. Done, Remote and Ride drive a puzzle, the
 * remote and the elevator and run the clock; Floor asserts what a floor leaves on or off.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;
using TT = Touchable.TouchableType;

public class Level12Tests
{
    static Level12 L;
    static Inventory Inv => Inventory.instance;
    /// <summary>
    /// Only the ids Fill fills hold an interactable, so any other id throws NullReferenceException.
    /// </summary>
    static bool On(int id) => L.interactables[id].isEnabled;
    static int Mask => L.playerAgent.areaMask;

    /// <summary>
    /// Every piece made here reports only to the level object and starts with its hint off. Unlike
    /// Game.Piece, it steps no frame.
    /// </summary>
    static T P<T>(string id, Component parent = null) where T : BaseComponent
    {
        T p = Game.Add<T>(id, parent ?? L);
        p.componentId = id;
        p.listeners = new[] { L.gameObject };
        p.hintEnabled = false;
        return p;
    }

    static Touchable T(string id, Component parent = null, TT type = TT.Normal, string item = "")
    {
        Touchable t = P<Touchable>(id, parent);
        t.touchableType = type;
        t.itemId = item;
        t.destroyAfterAction = type == TT.Pickable;
        t.gameObject.AddComponent<MeshRenderer>();
        return t;
    }

    static GameObject G(string name) => Game.Add<Transform>(name, L).gameObject;

    // The scene: views 0..41 (cut scenes timed), interactables at the ids Level12 names.
    static void Fill(Level level)
    {
        var l = L = (Level12)level;
        // Index 2 is the RemoteView, 13 the GuardsView and the rest are Puzzles; views 26 to 38
        // get a duration of 2, and all views start inactive.
        l.views = new View[42];
        for (int i = 0; i < 42; i++)
        {
            View v = l.views[i] = i == 2 ? P<RemoteView>("v2") : i == 13 ? P<GuardsView>("v13") : P<Puzzle>("v" + i);
            if (i > 25 && i < 39) v.duration = 2;
            v.gameObject.SetActive(false);
        }
        ((Puzzle)l.views[14]).canSkip = false;
        l.remoteView = (RemoteView)l.views[2];
        l.guardsView = (GuardsView)l.views[13];
        // Views 39 to 41 are the elevator trips: the elevator test finds 39 for floor 2, 41 for
        // floor 1 and 40 for floor 0.
        l.elevatorFloorCutScenes = l.views.Skip(39).ToArray();
        l.interactables = new Interactable[27];
        // Only these 14 of the 27 slots are filled; each reactionId is its id as text, such as
        // "5", except "exit" for 26.
        foreach (int i in new[] { 1, 5, 8, 13, 14, 15, 16, 17, 18, 19, 21, 24, 25, 26 })
            (l.interactables[i] = P<Interactable>("i" + i)).reactionId = i == 26 ? "exit" : "" + i;
        l.memoryPuzzle = l.interactables[17];
        l.elevatorPanel = l.interactables[18];
        l.hexLockPuzzle = l.interactables[19];
        l.guardsViewInteractable = l.interactables[13];
        l.firstFloorInteractables = new List<int> { 1, 5, 15, 17, 24, 25 };
        l.secondFloorInteractables = new List<int> { 19, 21 };
        l.thirdFloorInteractables = new List<int> { 14 };
        // The fire, water and heli buttons are shared by the level and the remote view, so index i
        // is the remote's button i.
        l.remoteButtons = l.remoteView.buttons = new[] { "fireTouch", "waterTouch", "heliTouch" }.Select(n => T(n, l.remoteView)).ToArray();
        l.floorButtons = Enumerable.Range(1, 3).Select(i => T("elevatorButton00" + i)).ToArray();
        // Each name:item pair makes a pickable of that name carrying the item; "remote:Remote12"
        // gives Touchable remote with itemId Remote12.
        foreach (string s in "remote:Remote12 hexFull001:Hex1 hexFull002:Hex2 hintDigits002:D2 hintDigits001:D1".Split(' '))
            T(s.Split(':')[0], null, TT.Pickable, s.Split(':')[1]);
        T("glimpseBlue002", null, TT.Collectable, "g");
        l.bookPages = Enumerable.Range(0, 4).Select(i => T("page")).ToArray();
        l.idCardTouch = T("idCard", null, TT.Pickable, "IdCard12");
        l.hintNumberSquaresTouch = T("hintNumbersSquares002", null, TT.Pickable, "Squares12");
        l.caseUseTarget = T("caseTarget", null, TT.UseTarget, "Case12");
        l.briefCase = T("case", null, TT.Pickable, "Case12").gameObject;
        l.pillow = P<Slider>("pillow");
        (l.hexPuzzleCam = Game.Add<Camera>("cam", l)).enabled = false;
        // Two guards, both with id mib, each listen only to the guards view and want IdCard12.
        Guard[] g = l.guardsView.guards = new[] { P<Guard>("mib"), P<Guard>("mib") };
        foreach (Guard x in g)
        {
            x.listeners = new[] { l.guardsView.gameObject };
            x.itemToGive = "IdCard12";
        }
        l.agent1 = (l.mibAgent1 = g[0].gameObject).AddComponent<Animator>();
        l.agent2 = (l.mibAgent2 = g[1].gameObject).AddComponent<Animator>();
        // Each public instance field that Level12 itself declares and that is still null or an
        // empty array gets a placeholder named after it, chosen by its type; inherited fields and
        // other types are left alone.
        foreach (FieldInfo f in typeof(Level12).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            var t = f.FieldType;
            if (f.GetValue(l) != null && !(f.GetValue(l) is System.Array a && a.Length == 0))
                continue;
            if (t == typeof(GameObject)) f.SetValue(l, G(f.Name));
            else if (t == typeof(GameObject[])) f.SetValue(l, new[] { G(f.Name) });
            else if (t == typeof(MeshCollider[])) f.SetValue(l, Enumerable.Range(0, 3).Select(i => Game.Add<MeshCollider>(f.Name, l)).ToArray());
            else if (t == typeof(Touchable) || t == typeof(BaseComponent)) f.SetValue(l, T(f.Name));
            else if (t == typeof(BaseComponent[])) f.SetValue(l, new BaseComponent[] { T(f.Name) });
            else if (t == typeof(Animator)) f.SetValue(l, G(f.Name).AddComponent<Animator>());
            else if (t == typeof(Transform[])) f.SetValue(l, Enumerable.Range(0, 5).Select(i => G(f.Name).transform).ToArray());
        }
        l.heli.AddComponent<Animator>();
        l.buildingRoof.AddComponent<MeshRenderer>();
        foreach (GameObject o in new[] { l.waterSprinkler, l.briefCase, l.heli, l.girlInHeli, l.greenAlarm[0] })
            o.SetActive(false);
        foreach (BaseComponent c in new BaseComponent[] { l.book2Page7, l.book3Page3, l.hexFullTarget1, l.logTarget[0], l.pillow, l.caseUseTarget })
            c.isEnabled = false;
    }

    static Level12 Boot()
    {
        Game.Boot(12, typeof(Level12), Fill);
        Input.mousePosition = new Vector3(-500, -500, 0);
        return L;
    }

    /// <summary>
    /// Transform.Find looks among the level's direct children, so this taps the first child with
    /// that name.
    /// </summary>
    static void Tap(string name) => Game.Tap(L.transform.Find(name));

    static void Done(int view, float run = 1.5f)
    {
        ((Puzzle)L.views[view]).OnComplete();
        Engine.Run(run);
    }

    static void Remote(int button)
    {
        L.OpenView(2);
        Engine.Step();
        Game.Tap(L.remoteButtons[button]);
        Engine.Run(1.5f);
    }

    /// <summary>
    /// 1.2 s after the tap, checks that view cut is showing with the duration Level12 gave it
    /// (skipped for -1); 7 s later, none of views 39 to 41 may remain active.
    /// </summary>
    static void Ride(int floor, int cut = -1, float duration = 0)
    {
        Game.Tap(L.floorButtons[floor]);
        Engine.Run(1.2f);
        if (cut > 0)
        {
            Assert.True(L.views[cut].gameObject.activeSelf);
            Assert.Equal(duration, L.views[cut].duration);
        }
        Engine.Run(7);
        Assert.DoesNotContain(L.views.Skip(39), v => v.gameObject.activeSelf);
    }

    /// <summary>
    /// On floor f, every other floor's button is enabled and only f's collider is on (floor 0's
    /// only when collider0 is set). Remote button i is enabled exactly at state 1. Interactable 1
    /// is on only on floor 0, and 14 only on floor 2.
    /// </summary>
    static void Floor(int f, int mask, float volume, int[] states, bool collider0 = true)
    {
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(i != f, L.floorButtons[i].isEnabled);
            MeshCollider c = L.elevatorFloorColliders[i];
            Assert.Equal(i == f && (i > 0 || collider0), c.enabled && c.gameObject.activeSelf);
            Assert.Equal(states[i], L.remoteView.GetButtonState(i));
            Assert.Equal(states[i] == 1, L.remoteButtons[i].isEnabled);
        }
        Assert.Equal(f == 0, On(1));
        Assert.Equal(f == 2, On(14));
        Assert.Equal(mask, Mask);
        Assert.True(L.playerAgent.enabled);
        Assert.Equal(volume, Sounds.instance.gameObject.GetComponents<AudioSource>()[1].volume, 3);
    }

    [Fact]
    public void PlaysFromStartToLevelComplete()
    {
        var l = Boot();
        bool levelSelect = false;
        EventManager.OnSystemEvent += (t, d) => levelSelect |= t == EventManager.SystemEventType.OpenLevelSelect;

        // Tapping the remote piece turns interactable 1 off; the elevator test only collects
        // Remote12 through the inventory, and there 1 stays on.
        Tap("remote");
        Assert.False(On(1));
        Remote(0);
        Assert.True(l.greenAlarm[0].activeSelf && l.logTarget[0].isEnabled);
        Done(15);
        Assert.True(l.waterSprinkler.activeSelf && l.pillow.isEnabled);
        Tap("hintDigits002");
        Tap("hintDigits001");
        Done(17);
        Assert.True(l.elevatorPanel.isEnabled && l.views[18].hintEnabled);

        Ride(1);
        Remote(1);
        Assert.Equal(80384, Mask);
        Game.Tap(l.idCardTouch);
        Assert.False(On(21));
        // Finishing the hex lock switches its reactionId to "20" and hides its object within 4.5
        // s.
        Done(19, 4.5f);
        Assert.Equal("20", l.hexLockPuzzle.reactionId);
        Assert.False(l.hexLockPuzzleObj.activeSelf);
        Game.Tap(l.hintNumberSquaresTouch);
        Ride(2);
        Remote(2);
        // The remote leaves the inventory on the third button used: here after 0, 1, 2, and in the
        // elevator test after 2, 1, 0.
        Assert.Equal(-1, Inv.GetSlotPositionOfType("Remote12"));

        Ride(0);
        Done(6);
        Done(7, 10.5f);
        Assert.False(On(5));
        Assert.Equal(3584, Mask);
        Assert.Equal(14.063f, l.mibBuilding.transform.position.y, 2);
        Assert.True(On(13) && On(16));
        // Both guards take the id card; 5 s later the guards view is complete, the roof is gone
        // and interactable 13 is off.
        Inv.SelectItem(Inv.GetSlotPositionOfType("IdCard12"));
        Game.Tap(l.mibAgent1.transform);
        Game.Tap(l.mibAgent2.transform);
        Engine.Run(5);
        Assert.True(l.guardsView.isComplete);
        Assert.False(l.buildingRoof.activeSelf || On(13));
        Tap("hexFull001");
        Tap("hexFull002");
        Assert.True(l.hexFullTarget1.isEnabled);
        Done(16, 2);
        Assert.True(l.briefCase.activeSelf);
        Engine.Step();
        Game.Tap(l.briefCase.transform);
        Assert.True(l.floorButtons[2].hintEnabled);

        Ride(2);
        // Finishing puzzle 14 sets mask 150016; 5 s later the heli has appeared, exit 26 is on,
        // the mask is 182272 and LandTrigger has been sent.
        Done(14, 1);
        Assert.Equal(150016, Mask);
        Engine.Run(5);
        Assert.True(l.heli.activeSelf && On(26));
        Assert.Equal(182272, Mask);
        Assert.Contains("LandTrigger", l.heli.GetComponent<Animator>().triggers);

        // The exit hides the player, shows the girl in the heli and plays final view 31; the outro
        // shows within 7 s.
        Game.Tap(l.interactables[26]);
        Assert.False(l.player.activeSelf || l.outro.activeSelf);
        Assert.True(l.girlInHeli.activeSelf && l.views[31].gameObject.activeSelf && l.views[31].isFinal);
        Engine.Run(7);
        Assert.True(l.outro.activeSelf);
        l.OutroHideClicked();
        Engine.Run(2.5f);
        Assert.False(l.outro.activeSelf);
        Assert.Contains("LiftOffTrigger", l.heli.GetComponent<Animator>().triggers);
        Assert.Equal(-1, Inv.GetSlotPositionOfType("Case12"));
        Engine.Run(6.5f);
        var names = Analytics.events.Select(e => e.name).ToList();
        Assert.Contains("LevelComplete_12", names);
        Assert.Equal(10, names.Where(n => n.StartsWith("Level12_")).Distinct().Count());
        Assert.True(levelSelect);
    }

    [Fact]
    public void ElevatorLoadsFloorsAndRemotePerFloor()
    {
        var l = Boot();
        Inv.CollectItem("Remote12", Vector2.zero);
        Floor(0, 2560, .04f, new[] { 1, 0, 0 }, false);
        Assert.False(l.elevatorPanel.isEnabled || On(19) || On(26));

        // State 0 marks an unused button for another floor, 1 the usable button of the current
        // floor and 2 a used one; for example, after button 2, floor 1 reads {0, 1, 2}.
        Ride(2, 39, 6);
        // The elevator rests at 9.3015 on floor 2, 4.3005 on floor 1 and 0 on floor 0.
        Assert.Equal(9.3015f, l.elevatorOjb.transform.position.y, 2);
        Floor(2, 150016, .3f, new[] { 0, 0, 1 });
        Assert.False(l.caseUseTarget.isEnabled);
        Remote(2);
        Assert.Equal(182272, Mask);

        Ride(1, 41, 4);
        Assert.Equal(4.3005f, l.elevatorOjb.transform.position.y, 2);
        Floor(1, 72192, .15f, new[] { 0, 1, 2 });
        Assert.False(On(19));
        Remote(1);
        // Button 1 turns interactable 19 on, and leaving floor 1 turns it off again.
        Assert.True(On(19));
        Assert.Equal(80384, Mask);
        Assert.Equal(0, Inv.GetSlotPositionOfType("Remote12"));

        Ride(0, 40, 4);
        Assert.Equal(0, l.elevatorOjb.transform.position.y, 2);
        Floor(0, 2560, .04f, new[] { 1, 2, 2 });
        Assert.False(On(19));
        Remote(0);
        Assert.Equal(-1, Inv.GetSlotPositionOfType("Remote12"));
        Ride(2);
        Floor(2, 182272, .3f, new[] { 2, 2, 2 });
    }

    [Fact]
    public void HeliCalledBeforePadAndExitWithoutCase()
    {
        var l = Boot();
        Inv.CollectItem("HintNumbersFinal12", Vector2.zero);
        Ride(2);
        // Finishing puzzle 14 alone brings no heli. After button 2 the heli is still absent 4.5 s
        // later and present after 6.5 s, with the case target on.
        Done(14, 3);
        Assert.False(l.heli.activeSelf || On(26));
        Assert.Equal(150016, Mask);
        Remote(2);
        Engine.Run(3);
        Assert.False(l.heli.activeSelf);
        Engine.Run(2);
        Assert.True(l.heli.activeSelf && On(26) && l.caseUseTarget.isEnabled);
        Assert.Equal(-1, Inv.GetSlotPositionOfType("HintNumbersFinal12"));

        // Without the case, the exit leaves the player in place and shows no outro.
        Game.Tap(l.interactables[26]);
        Assert.False(l.isExitClicked || l.outro.activeSelf);
        Assert.True(l.player.activeSelf);
    }

    [Fact]
    public void AlarmsAndGuardsClearTheirHints()
    {
        var l = Boot();
        // Only a and b skip P, which turns off the hints of every piece Fill makes, so the first
        // hint goes to a in view 15.
        Touchable a = Game.Add<Touchable>("a", l.views[15]), b = Game.Add<Touchable>("b", l.views[16]);
        a.touchableType = b.touchableType = TT.UseTarget;
        l.ShowHint();
        Assert.Equal(15, l.hint.viewId);
        // Completing view 15 clears the hint, while completing view 24 leaves b's UseItem hint in
        // place.
        Done(15);
        Assert.Null(l.hint);
        l.EnableHint(a, false);
        l.ShowHint();
        Assert.Equal(Hint.HintType.UseItem, l.hint.hintType);
        Done(24);
        Assert.Same(b, l.hint.component);

        l.EnableHint(b, false);
        Inv.CollectItem("IdCard12", Vector2.zero);
        Inv.SelectItem(0);
        Game.Tap(l.mibAgent1.transform);
        l.EnableHint(l.mibAgent1.GetComponent<Guard>());
        l.ShowHint();
        // The hint survives the second guard's tap and is gone 1.5 s later; both guards are named
        // mib.
        Game.Tap(l.mibAgent2.transform);
        Assert.Equal(Hint.HintType.GiveItem, l.hint.hintType);
        Assert.Equal("mib", l.hint.name);
        Engine.Run(1.5f);
        Assert.Null(l.hint);
    }

    [Fact]
    public void CombinedFinalHintMakesHeliNumbersSkippable()
    {
        var l = Boot();
        var p = (Puzzle)l.views[14];
        Inv.CollectItem("HintNumbersFinal12", Vector2.zero);
        Inv.CollectItem("Other", Vector2.zero);
        // Combining with nothing selected, with the selected slot itself or with the empty slot 2
        // changes nothing; combining the selected final hint with Other makes view 14 skippable
        // and hinted, and clears the selection.
        Inv.CombineItem(1);
        Inv.SelectItem(0);
        Inv.CombineItem(0);
        Inv.CombineItem(2);
        Assert.False(p.canSkip || p.hintEnabled);
        Inv.CombineItem(1);
        Assert.True(p.canSkip && p.hintEnabled);
        Assert.Null(Inv.GetSelectedItemType());
        Assert.Equal(1, Inv.GetSlotPositionOfType("Other"));
    }

    [Fact]
    public void DigitHintsColumnsAndGateInEitherOrder()
    {
        // Each pass boots afresh; view 18's hint needs both digit hints and a finished view 17, in
        // either order.
        foreach (bool gateFirst in new[] { false, true })
        {
            var l = Boot();
            if (gateFirst)
                Done(17);
            Tap("hintDigits002");
            Assert.False(l.views[18].hintEnabled);
            Tap("hintDigits001");
            Assert.True(l.book2Page7.isEnabled && l.book3Page3.isEnabled);
            Assert.Equal(gateFirst, l.views[18].hintEnabled);
            if (!gateFirst)
            {
                Done(6);
                Done(7, 3);
                Assert.Equal(1536, Mask);
                Done(17);
                Assert.Equal(3584, Mask);
            }
            Assert.True(l.views[18].hintEnabled && l.floorButtons[1].hintEnabled);
        }
    }

    [Fact]
    public void SecretDeskDoneAfterFourEvents()
    {
        var l = Boot();
        l.firstFloorInteractables.Add(8); // as the opened MIB area adds it
        Tap("glimpseBlue002");
        for (int i = 0; i < 3; i++)
        {
            Assert.Contains(8, l.firstFloorInteractables);
            // The glimpse and three pages make four events, and 8 leaves the list only on the
            // fourth.
            Game.Tap(l.bookPages[i]);
        }
        Assert.DoesNotContain(8, l.firstFloorInteractables);
    }
}
