/*
 * Exercises the interactive piece types under a freshly booted level, from touchables and sliders
 * to rotators, draggables, drag areas and doors. B boots the level and a Recorder, and every piece
 * built by P lists that recorder as its only listener. Each test reads the recorder's event list
 * to see what a piece sent, and also checks transforms, inventory, UI and sound after pressing,
 * tapping or dragging with the pointer placed by M.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using E = BaseComponent.ComponentEventType;
using TT = Touchable.TouchableType;

public class PieceTests
{
    /// <summary>
    /// Recorder of the current test. B replaces it, so B must run before P, Has or any read of r.e.
    /// </summary>
    static Recorder r;

    static Level B()
    {
        Level l = Game.Boot();
        r = Game.Add<Recorder>("R", l);
        return l;
    }

    /// <summary>
    /// Adds a T to the current level, wires the recorder and applies the caller's setter before
    /// stepping one frame, so the setter's values are in place for that first step.
    /// </summary>
    static T P<T>(Action<T> set = null) where T : BaseComponent
    {
        T p = Game.Add<T>("p", Level.instance);
        p.listeners = new[] { r.gameObject };
        set?.Invoke(p);
        Engine.Step();
        return p;
    }

    static Touchable T(TT type, Action<Touchable> set = null) => P<Touchable>(p => { p.touchableType = type; set?.Invoke(p); });
    /// <summary>
    /// The default line ends at x = 2. At the 100 pixels per unit the drag tests rely on, a 100
    /// pixel drag covers half of it.
    /// </summary>
    static Slider S(Action<Slider> set = null) => P<Slider>(p => { p.endPosition = new Vector3(2, 0, 0); set?.Invoke(p); });
    static Rotator R(Action<Rotator> set = null) => P<Rotator>(p => { p.axis = Vector3.forward; set?.Invoke(p); });
    static void M(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); }
    // A UI text 100 pixels wide around the screen's origin, which the pointer there is over.
    static RectTransform UI()
    {
        var ui = Game.Add<RectTransform>("UI");
        ui.sizeDelta = new Vector2(100, 100);
        ui.gameObject.AddComponent<Text>();
        return ui;
    }
    /// <summary>
    /// Matches on type and, when v is given, on an equal value; passing null matches any value.
    /// </summary>
    static bool Has(E t, object v = null) => r.e.Exists(x => x.t == t && (v == null || v.Equals(x.v)));
    /// <summary>
    /// Leaves the piece pressed with the pointer at (x2, y2) after run seconds; callers release it
    /// themselves.
    /// </summary>
    static void Drag(Component c, float x, float y, float x2, float y2, float run)
    {
        M(x, y);
        Engine.Press(c.gameObject);
        M(x2, y2);
        Engine.Run(run);
    }

    [Fact]
    public void UseTargetTakesTheSelectedItemAndSendsAction()
    {
        B();
        // Both the needed and the used item are "Key". The tap should consume the selected key,
        // send an Action carrying "Key" and destroy the target.
        var t = T(TT.UseTarget, p => p.itemId = p.itemUsed = "Key");
        Inventory.instance.CollectItem("Key", Vector2.zero);
        Inventory.instance.SelectItem(0);
        Game.Tap(t);
        Assert.Equal(-1, Inventory.instance.GetSlotPositionOfType("Key"));
        Assert.True(Has(E.Action, "Key"));
        Assert.False(t);
    }

    [Fact]
    public void UseTargetWithoutTheItemDoesNothing()
    {
        B();
        var t = T(TT.UseTarget, p => p.itemId = "Key");
        // The first tap has nothing selected and the second has another item selected. Neither may
        // send events, disable the target or use up the rope.
        Game.Tap(t);
        Inventory.instance.CollectItem("Rope", Vector2.zero);
        Inventory.instance.SelectItem(0);
        Game.Tap(t);
        Assert.Empty(r.e);
        Assert.True(t && t.isEnabled);
        Assert.Equal(0, Inventory.instance.GetSlotPositionOfType("Rope"));
    }

    [Fact]
    public void RemoveableAndMoveableUseRemovable()
    {
        B();
        // destroyAfterAction is off so both pieces stay readable. Each moves between up and down
        // and turns 90 degrees about z over 0.2 seconds.
        Action<Touchable> set = p =>
        {
            p.destroyAfterAction = false;
            var m = p.gameObject.AddComponent<Removable>();
            m.topPosition = Vector3.up; m.bottomPosition = Vector3.down; m.effectTime = 0.2f;
            m.move = m.rotate = true; m.rotationAxis = Vector3.forward; m.rotationAmount = 90;
        };
        var a = T(TT.Removeable, set);
        var b = T(TT.Moveable, set);
        Game.Tap(a);
        Game.Tap(b);
        // Midway the removeable is above 0.5, heading for the top first. Settled, it rests at the
        // bottom, while the moveable rests at the top turned 90 degrees.
        Engine.Run(0.15f);
        Assert.True(a.transform.localPosition.y > 0.5f);
        Engine.Run(0.6f);
        Assert.True(a.transform.localPosition == Vector3.down);
        Assert.True(b.transform.localPosition == Vector3.up);
        Assert.Equal(90, b.transform.localEulerAngles.z, 1);
    }

    [Fact]
    public void CollectableCountsAndSlidesBanner()
    {
        B();
        var m = LevelUI.instance.collectAllBox.mask;
        Game.Tap(T(TT.Collectable));
        Engine.Run(1);
        Assert.Equal(1, LevelUI.instance.memoriesCollected);
        Assert.Equal(500, m.sizeDelta.x, 1);
        Engine.Run(2);
        Assert.Equal(0, m.sizeDelta.x, 1);
    }

    [Fact]
    public void OpenViewOpensOnRelease()
    {
        Level l = B();
        View v = Game.Add<View>("V", l);
        // The view starts hidden and is the level's only view; pressing must not show it, only
        // releasing does.
        v.gameObject.SetActive(false);
        l.views = new[] { v };
        var t = T(TT.OpenView);
        Engine.Press(t.gameObject);
        Assert.False(v.gameObject.activeSelf);
        Engine.Release(t.gameObject);
        Assert.True(v.gameObject.activeSelf);
        Assert.True(Has(E.Action));
    }

    [Fact]
    public void NormalSwitchesTargetsAndPlaysSound()
    {
        B();
        // o is a hidden object the tap should show. s is a touchable the tap should disable, since
        // enableTargetScript is false.
        var o = new GameObject("o");
        o.SetActive(false);
        var s = P<Touchable>();
        var t = T(TT.Normal, p =>
        {
            p.targetObject = o; p.targetScript = s; p.enableTargetScript = false;
            p.disableAfterAction = p.destroyAfterAction = false; p.soundId = "Click";
        });
        Game.Tap(t);
        Assert.True(o.activeSelf);
        Assert.False(s.isEnabled);
        Assert.True(t && t.isEnabled && Has(E.Action));
        Assert.Contains(Sounds.instance.GetComponent<AudioSource>().played, c => c.name == "Click");
    }

    [Fact]
    public void KillAtFrameEndOrAfterFade()
    {
        B();
        var a = T(TT.Normal);
        var f = T(TT.Normal, p => { p.fade = true; p.gameObject.AddComponent<MeshRenderer>(); });
        // With default flags the press sends Action and disables the piece at once, but it is
        // destroyed only by the next step.
        Engine.Press(a.gameObject);
        Assert.True(a && !a.isEnabled && Has(E.Action));
        Engine.Step();
        Assert.False(a);
        Game.Tap(f);
        // The fading piece gets a material named "fade" whose alpha is mid-way at 0.1 seconds; the
        // piece is gone by 0.25.
        var mat = f.GetComponent<Renderer>().material;
        Assert.Equal("fade", mat.name);
        Engine.Run(0.1f);
        Assert.True(f && mat.color.a > 0.1f && mat.color.a < 0.9f);
        Engine.Run(0.15f);
        Assert.False(f);
        var g = T(TT.Normal, p => { p.fade = true; p.gameObject.AddComponent<MeshRenderer>(); });
        Game.Tap(g);
        Engine.Run(0.1f);
        Assert.InRange(g.GetComponent<Renderer>().material.color.a, 0.1f, 0.9f);
    }

    [Fact]
    public void NoActionWhileDisabledInGestureOrOverUI()
    {
        B();
        var t = T(TT.Normal);
        // Three taps must not act: one while disabled, one during a two-touch gesture and one with
        // UI under the pointer. Hiding that UI lets the fourth tap send Action.
        t.isEnabled = false;
        Game.Tap(t);
        t.isEnabled = true;
        Gestures.Enable(true);
        Input.touchCount = 2;
        Game.Tap(t);
        Input.touchCount = 0;
        var ui = UI();
        Game.Tap(t);
        Assert.Empty(r.e);
        ui.gameObject.SetActive(false);
        Game.Tap(t);
        Assert.True(Has(E.Action));
    }

    [Fact]
    public void PickableFliesFromItsHintLocation()
    {
        B();
        // The HintLocation child is at (1, 2, 0). The handle starts at its screen point, (1060,
        // 740) at 100 pixels per unit around (960, 540).
        var t = T(TT.Pickable, p => Game.Add<Transform>("HintLocation", p, new Vector3(1, 2, 0)));
        Engine.Press(t.gameObject);
        Assert.True(Inventory.instance.transform.Find("Handle01").position == new Vector3(1060, 740, 0));
    }

    [Fact]
    public void SliderFollowsItsLineAndClamps()
    {
        B();
        var s = S();
        r.e.Clear();
        // Only the x part of the (100, 60) move counts. 100 pixels is 1 unit of the 2-unit line,
        // giving progress 0.5, value 50 and local x 1.
        Drag(s, 960, 540, 1060, 600, 1);
        Assert.Equal(0.5f, s.progress, 3);
        Assert.Equal(50, s.value, 2);
        Assert.Equal(1, s.transform.localPosition.x, 2);
        // Past either end the progress clamps to 1 (value 100) or to 0.
        M(2000, 540);
        Engine.Step();
        Assert.Equal(1, s.progress);
        Assert.Equal(100, s.value);
        M(0, 540);
        Engine.Step();
        Assert.Equal(0, s.progress);
        Engine.Release(s.gameObject);
        Assert.True(Has(E.Start) && Has(E.Update) && Has(E.Stop) && !Has(E.Snap));
    }

    [Fact]
    public void SliderSnapsToNearestSplitPosition()
    {
        B();
        var s = S(p => { p.snap = p.splitSnap = true; p.splitParts = 3; });
        Assert.Equal(new[] { 0f, 0.5f, 1f }, s.snapPositions);
        // A 120 pixel drag is progress 0.6. Released, it snaps to the nearest of 0, 0.5 and 1,
        // which is 0.5 at index 1.
        Drag(s, 960, 540, 1080, 540, 0.1f);
        Engine.Release(s.gameObject);
        Engine.Run(1);
        Assert.Equal(0.5f, s.progress);
        Assert.Equal(1, s.snapPositon);
        Assert.Equal(1, s.transform.localPosition.x, 2);
        Assert.True(Has(E.Snap));
        s.ResetPosition();
        Engine.Run(1);
        Assert.Equal(0, s.progress);
        Assert.Equal(0, s.transform.localPosition.x, 2);
    }

    [Fact]
    public void SliderTapWobblesAndReturns()
    {
        B();
        var s = S();
        // A tap without movement wobbles the slider. Updates pause and it shifts off zero, then
        // within 0.65 seconds it is back at zero with updates on.
        Game.Tap(s);
        Assert.False(s.doUpdate);
        Engine.Run(0.15f);
        Assert.True(s.transform.localPosition.x > 0.005f);
        Engine.Run(0.5f);
        Assert.True(s.doUpdate);
        Assert.True(s.transform.localPosition == Vector3.zero);
    }

    [Fact]
    public void RotatorTurnsWithACircularDrag()
    {
        B();
        var o = R(p => p.targetAngle = 45);
        Engine.Run(2);
        Assert.Equal(45, o.transform.localEulerAngles.z, 1);
        r.e.Clear();
        // The pointer goes from 100 pixels right of centre (0 degrees) to 100 above it (90
        // degrees), so 45 + 90 = 135.
        Drag(o, 1060, 540, 960, 640, 2);
        Assert.Equal(135, o.targetAngle, 2);
        Assert.Equal(135, o.transform.localEulerAngles.z, 1);
        Assert.True(Has(E.Start) && Has(E.Update));
    }

    [Fact]
    public void RotatorTurnsOneWayWithinItsLimits()
    {
        B();
        // Direction Right ignores the counterclockwise drag, leaving 0. Returning to (1060, 540)
        // is a 90 degree clockwise turn, clamped at minAngle -45.
        var o = R(p => { p.direction = Rotator.RotatorDirection.Right; p.minAngle = -45; });
        Drag(o, 1060, 540, 960, 640, 0.02f);
        Assert.Equal(0, o.targetAngle);
        M(1060, 540);
        Engine.Step();
        Assert.Equal(-45, o.targetAngle);
    }

    [Fact]
    public void RotatorSnapsOnRelease()
    {
        B();
        // The (50, 86.6) offset from centre is 60 degrees. On release the nearest snap angle is
        // 90, at index 1.
        var o = R(p => { p.snap = true; p.snapAngles = new[] { 0f, 90f, 180f }; p.isMoveSpaceLocal = true; });
        Drag(o, 1060, 540, 1010, 626.6f, 2);
        Engine.Release(o.gameObject);
        Engine.Run(2);
        Assert.Equal(90, o.targetAngle);
        Assert.Equal(1, o.snapPosition);
        Assert.Equal(90, o.transform.localEulerAngles.z, 1);
        Assert.True(Has(E.Stop));
    }

    [Fact]
    public void RotatorTapWobblesBack()
    {
        B();
        var o = R();
        // Starting from 30 degrees, a tap turns it over 10 degrees away, then back within 0.1
        // degrees while updates pause.
        var q = Quaternion.Euler(0, 0, 30);
        o.transform.localRotation = q;
        Game.Tap(o);
        Assert.False(o.doUpdate);
        Engine.Run(0.15f);
        Assert.True(Quaternion.Angle(o.transform.localRotation, q) > 10);
        Engine.Run(0.5f);
        Assert.True(o.doUpdate);
        Assert.True(Quaternion.Angle(o.transform.localRotation, q) < 0.1f);
    }

    [Fact]
    public void DraggableFollowsWithinLimits()
    {
        B();
        // The (50, -300) pixel drag is (0.5, -3) units, clamped by the limits to (0.5, -1). After
        // release, pointer moves no longer shift it.
        var d = P<Draggable>(p => { p.restrictionsMin = new Vector3(-1, -1, 0); p.restrictionsMax = Vector3.one; });
        var v = new Vector3(0.5f, -1, 0);
        Drag(d, 960, 540, 1010, 240, 1);
        Assert.True(d.transform.localPosition == v);
        Engine.Release(d.gameObject);
        M(960, 540);
        Engine.Run(1);
        Assert.True(d.transform.localPosition == v);
    }

    [Fact]
    public void DragAreaSendsOffsetsAndPushesOnTap()
    {
        B();
        // Two Update values are expected: the whole (10, 5) offset, then zero once the pointer
        // rests.
        var a = P<DragArea>(p => p.reactPower = 2);
        Drag(a, 960, 540, 970, 545, 2 / 60f);
        Engine.Release(a.gameObject);
        Assert.Equal(new object[] { new Vector3(10, 5, 0), Vector3.zero }, r.e.FindAll(x => x.t == E.Update).ConvertAll(x => x.v));
        r.e.Clear();
        // A tap sends Start, Stop and an Update pushing (600, 0, 0). After 0.25 seconds an
        // opposite (-600, 0, 0) follows.
        Game.Tap(a);
        Assert.Equal(new object[] { E.Start, E.Stop, E.Update }, r.e.ConvertAll(x => (object)x.t));
        Assert.Equal(new Vector3(600, 0, 0), r.e[2].v);
        Engine.Run(0.25f);
        Assert.Equal(new Vector3(-600, 0, 0), r.e[3].v);
        r.e.Clear();
        // UI appears under the pointer before release, so neither the release nor the later move
        // is recorded; only the press's Start remains.
        M(0, 0);
        Engine.Press(a.gameObject);
        UI();
        Engine.Release(a.gameObject);
        M(300, 0);
        Engine.Step();
        Assert.Equal(new[] { E.Start }, r.types);
    }

    [Fact]
    public void DoorTurnsAsItIsDragged()
    {
        Level l = B();
        // The end point is 2.4 units along x from the level origin. A 120 pixel drag is 1.2 units,
        // so progress 0.5; dragging past the end gives 1 and a 90 degree turn about y.
        var e = Game.Add<Transform>("End", l, new Vector3(2.4f, 0, 0));
        var d = P<Door>(p => { p.startPoint = l.gameObject; p.endPoint = e.gameObject; p.endAngle = 90; });
        Drag(d, 960, 540, 1080, 540, 1);
        Assert.Equal(0.5f, d.progress, 2);
        M(1300, 560);
        Engine.Run(1);
        Engine.Release(d.gameObject);
        Assert.Equal(1, d.progress);
        Assert.Equal(90, d.transform.localEulerAngles.y, 1);
        Assert.Equal(E.Start, r.e[0].t);
        Assert.Equal(E.Stop, r.e[r.e.Count - 1].t);
        Assert.True(r.types.FindAll(t => t == E.Update).Count > 10);
    }

    [Fact]
    public void DragPiecesIgnoreInputWhileLevelInactive()
    {
        Level l = B();
        var s = S();
        var a = P<DragArea>();
        // With the level inactive, pressing and releasing both pieces records nothing. The
        // slider's doUpdate stays true, so no wobble began.
        l.Activate(false);
        r.e.Clear();
        foreach (Component c in new Component[] { s, a })
        {
            Engine.Press(c.gameObject);
            Engine.Release(c.gameObject);
        }
        Engine.Step();
        Assert.Empty(r.e);
        Assert.True(s.doUpdate);
    }
}
