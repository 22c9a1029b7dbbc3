/*
 * Builds a level with generated views and drives the view-specific puzzles through taps, drags and
 * timed runs. Boot fills the views before the level initialises and collects puzzle events in
 * done, so a test can count completions. Each puzzle helper wires the fields its view reads, opens
 * it and steps once. Move and Drag press at one screen point, move to another and hold, optionally
 * releasing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static UnityEngine.Engine;
using static Xunit.Assert;

public class ViewTests
{
	/// <summary>
	/// Puzzles reported through OnPuzzleEvent, in order; tests expect exactly one completion per
	/// puzzle.
	/// </summary>
	List<Puzzle> done = new();

	// Views closed under the level, as a scene holds them; Level.Init numbers them.
	Level Boot(int n, params Type[] t)
	{
		// View i gets type t[i], or plain View once t runs out.
		Level l = Game.Boot(fill: x => x.views = Enumerable.Range(0, n).Select(i =>
		{
			var g = new GameObject("V"); g.SetActive(false); g.transform.parent = x.transform;
			return (View)g.AddComponent(i < t.Length ? t[i] : typeof(View));
		}).ToArray());
		EventManager.OnPuzzleEvent += (e, p, d) => done.Add(p);
		return l;
	}

	static bool On(Component c) => c.gameObject.activeSelf;

	static GameObject Obj(Component p, bool on = true) { var g = Game.Add<Transform>("o", p).gameObject; g.SetActive(on); return g; }

	static GameObject[] Objs(int n, Component p, bool on) => Enumerable.Range(0, n).Select(k => Obj(p, on)).ToArray();

	static T Col<T>(T c) where T : Component { c.gameObject.AddComponent<BoxCollider>(); return c; }

	static Touchable Tch(string id, Component v, bool on = true)
	{
		var t = Game.Piece<Touchable>(id, v, v); t.touchableType = Touchable.TouchableType.Normal; t.isEnabled = t.hintEnabled = on;
		return t;
	}

	static Slider Sl(string id, Component v, float at = 0)
	{
		// A one-unit slider along x snapping to its ends, placed at the given fraction of its
		// length.
		var s = Game.Piece<Slider>(id, v, v); s.endPosition = Vector3.right; s.snap = true; s.snapPositions = new[] { 0f, 1f };
		s.transform.localPosition = at * Vector3.right;
		return s;
	}

	static void Open(Level l, int i) { l.OpenView(i); Step(); }

	static Vector3 Scr(Component c) => Camera.main.WorldToScreenPoint(c.transform.position);

	// Pressed with the pointer at a, moved to b, held t seconds.
	static void Move(Component c, Vector3 a, Vector3 b, float t = 1, bool up = true)
	{
		Input.mousePosition = a; Press(c.gameObject); Step(); Input.mousePosition = b; Run(t);
		if (up) { Release(c.gameObject); Run(1); }
	}

	/// <summary>
	/// A horizontal drag of dx pixels from the piece's screen point, held one second.
	/// </summary>
	static void Drag(Component c, float dx, bool up = true) => Move(c, Scr(c), Scr(c) + new Vector3(dx, 0), 1, up);

	[Fact]
	public void InteractableOpensViewAndGoBackReturns()
	{
		// reactionId "1" opens view 1 with the camera on it, and opening view 2 hides it until
		// GoBack. After OpenView(0, false), GoBack leaves views 0 and 1 closed and the camera on
		// the player.
		Level l = Boot(3); View[] v = l.views; var door = Game.Piece<Interactable>("door", l); door.reactionId = "1"; Game.Tap(door);
		True(On(v[1])); Same(v[1].transform, l.gameCamera.target);
		l.OpenView(2); False(On(v[1]));
		l.GoBack(); True(On(v[1]) && !On(v[2]));
		l.OpenView(0, false); l.GoBack(); False(On(v[0]) || On(v[1])); Same(l.player.transform, l.gameCamera.target);
	}

	[Fact]
	public void TimedViewsCloseOrShowOutro()
	{
		Level l = Boot(3); View c = l.views[1], f = l.views[2]; c.duration = 1;
		// The cut scene shows after its 0.5 second delay. Raising duration to 2 while open keeps
		// it open 1.4 seconds in, and it closes by 2.2 with no outro; a final view shows the
		// outro.
		l.ShowCutScene(1, 0.5f); Run(0.4f); False(On(c)); Run(0.2f); True(On(c));
		c.duration = 2; Run(1.3f); True(On(c)); Run(0.8f); False(On(c) || l.outro.activeSelf);
		f.duration = 0.5f; f.isFinal = true; l.OpenView(2); Run(0.6f); True(l.outro.activeSelf);
	}

	static MachineView Machine(Level l, int i)
	{
		// Eight lights have a hidden lit and a shown unlit child. There are four green pairs, a go
		// button kept after its action, and three fuse targets with hidden targets.
		var m = (MachineView)l.views[i]; m.hintEnabled = false;
		m.machineLights = Enumerable.Range(0, 8).Select(k => { var x = Col(Game.Add<MachineLight>("L", m)); (x.lit, x.unlit) = (Obj(x, false), Obj(x)); return x; }).ToArray();
		(m.greenLightsLit, m.greenLightsUnlit) = (Objs(4, m, false), Objs(4, m, true));
		m.litLights = new[] { Game.Add<Blinkable>("B", m) }; (m.buttonTouch = Tch("goButton", m)).destroyAfterAction = false;
		for (int k = 0; k < 3; k++)
			Tch("fuseTarget" + k, m).targetObject = Obj(m, false);
		Open(l, i);
		return m;
	}

	/// <summary>
	/// Taps the first n touchables whose id contains "fuse", which are the fuse targets.
	/// </summary>
	static void Fuses(MachineView m, int n) { foreach (var t in m.GetComponentsInChildren<Touchable>().Where(t => t.componentId.Contains("fuse")).Take(n)) Game.Tap(t); }

	static void Lights(MachineView m, params int[] s)
	{
		foreach (int i in s)
			Game.Tap(m.machineLights[i]);
		Run(1);
	}

	/// <summary>
	/// Presses the go button and runs seven seconds before tapping the lights in order.
	/// </summary>
	static void Seq(MachineView m, params int[] s) { Game.Tap(m.buttonTouch); Run(7); Lights(m, s); }

	[Fact]
	public void MachineFusesThenFourSequences()
	{
		Level l = Boot(1, typeof(MachineView)); MachineView m = Machine(l, 0); var b = m.buttonTouch;
		// Before the fuses, the button stays enabled and ends 0.0021 lower, and tapping light 7
		// deactivates it. Hints return 0.8 to 1 second after the third fuse.
		Game.Tap(b); Run(1); True(b.isEnabled); Equal(-0.0021f, b.transform.localPosition.y, 4);
		Lights(m, 7); False(m.machineLights[7].active);
		Fuses(m, 2); Run(1); Fuses(m, 1); Run(0.8f); False(m.hintEnabled); Run(0.2f); True(m.hintEnabled);
		Run(3); Game.Tap(b); Run(0.5f); True(m.machineLights[7].lit.activeSelf);
		// The sequences 7-2-5, 3-5-1-4, 4-3-6-2-1 and 5-6-4-1-3-2 end with all greens lit. The
		// entry 3-7 leaves the second green off, and only the last sequence reports completion.
		Run(6.5f); Lights(m, 7, 2, 5);
		Seq(m, 3, 7); False(m.machineLights[3].active || m.greenLightsLit[1].activeSelf); True(m.greenLightsLit[0].activeSelf);
		Seq(m, 3, 5, 1, 4); Seq(m, 4, 3, 6, 2, 1); Empty(done); Seq(m, 5, 6, 4, 1, 3, 2);
		True(m.greenLightsLit.All(g => g.activeSelf)); Same(m, Single(done)); False(m.hintEnabled);
	}

	[Fact]
	public void MachineSkipCompletesOnlyWithFuses()
	{
		// Skipping before the fuses lights the greens without completing; after the fuses,
		// skipping reports completion once.
		MachineView a = Machine(Boot(1, typeof(MachineView)), 0); a.SkipPuzzle(); True(a.greenLightsLit.All(g => g.activeSelf) && !a.isComplete);
		Fuses(a, 3); Run(1); a.SkipPuzzle(); Same(a, Single(done));
	}

	static MazeView Maze(Level l, int i)
	{
		// The ball starts at (0, -0.3, -0.3) turned 90 degrees about y, and four controls with
		// colliders sit at x 3 to 6.
		var m = (MazeView)l.views[i]; var t = (m.ball = Obj(m)).transform;
		t.localPosition = new Vector3(0, -0.3f, -0.3f); t.localRotation = Quaternion.Euler(0, 90, 0);
		// Wall faces: z at 0.2 and -0.514, y at 0.1 and -0.714.
		Vector3 z = new Vector3(1, 2, 0.1f), y = new Vector3(1, 0.1f, 2);
		foreach (var (y0, z0, s) in new[] { (-0.3f, 0.25f, z), (-0.3f, -0.564f, z), (0.15f, -0.2f, y), (-0.764f, -0.2f, y) })
			Game.Add<BoxCollider>("wall", m, new Vector3(0, y0, z0)).size = s;
		m.controls = Enumerable.Range(0, 4).Select(k => Col(Game.Add<MazeControl>("C", m, new Vector3(3 + k, 0)))).ToArray();
		Open(l, i);
		return m;
	}

	static Vector3 Hold(MazeView m, int k)
	{
		// Holds a control three seconds and waits half a second after release before reading the
		// ball.
		var c = m.controls[k].gameObject; Press(c); Run(3); Release(c); Run(0.5f);
		return m.ball.transform.localPosition;
	}

	[Fact]
	public void MazeBallStaysOffWallsAndExitsOnce()
	{
		Level l = Boot(2, typeof(MazeView), typeof(MazeView)); MazeView m = Maze(l, 0);
		// The ball stops 0.014 short of the wall faces, so 0.2 - 0.014 = 0.186 on z and -0.714 +
		// 0.014 = -0.7 on y. Control 3 leads out and completes once; skipping the second maze puts
		// its ball at (0, -0.7, -0.47).
		Equal(0.186f, Hold(m, 2).z, 3); Equal(-0.7f, Hold(m, 0).y, 3); Empty(done);
		Hold(m, 3); Same(m, Single(done));
		MazeView n = Maze(l, 1); n.SkipPuzzle(); True(n.isComplete); Equal(new Vector3(0, -0.7f, -0.47f), n.ball.transform.localPosition);
	}

	static PianoLockView Lock(Level l, int i)
	{
		var v = (PianoLockView)l.views[i];
		v.pins = Enumerable.Range(0, 29).Select(k => Col(Game.Add<Renderer>("P", v)).gameObject.AddComponent<PianoPin>()).ToArray();
		Open(l, i);
		return v;
	}

	[Fact]
	public void PianoLockOpensOnTheRightPinsOnce()
	{
		// These 17 pins report nothing. Three more taps on pin 0 give exactly one completion,
		// clear the hint and switch hints off.
		Level l = Boot(2, typeof(PianoLockView), typeof(PianoLockView)); PianoLockView v = Lock(l, 0); l.ShowHint(); Same(v, l.hint.component);
		foreach (int i in new[] { 0, 2, 3, 5, 7, 10, 11, 12, 13, 15, 16, 18, 19, 20, 23, 25, 28 })
			Game.Tap(v.pins[i]);
		Empty(done);
		for (int k = 0; k < 3; k++)
			Game.Tap(v.pins[0]);
		Same(v, Single(done)); Null(l.hint); False(v.hintEnabled);
		PianoLockView w = Lock(l, 1); w.SkipPuzzle(); True(w.isComplete);
	}

	/// <summary>
	/// The puzzle touch starts disabled and the book slider starts midway.
	/// </summary>
	static Slider Book(PianoView v) { v.puzzleTouch = Tch("puzzle", v, false); return v.book = Sl("book", v, 0.5f); }

	static int Tunes() => Sounds.instance.GetComponent<AudioSource>().played.Count(c => c.name.StartsWith("pianoTune"));

	/// <summary>
	/// Presses 100 pixels right of the handle (0 degrees) and moves to 100 pixels at d degrees,
	/// held t seconds without release.
	/// </summary>
	static void Turn(Rotator h, float d, float t) => Move(h, Scr(h) + new Vector3(100, 0), Scr(h) + 100 * new Vector3(Mathf.Cos(d * Mathf.Deg2Rad), Mathf.Sin(d * Mathf.Deg2Rad)), t, false);

	[Fact]
	public void PianoDoorCylinderHandleTunesAndBook()
	{
		Level l = Boot(2, typeof(PianoView), typeof(PianoView)); var v = (PianoView)l.views[0]; var door = Sl("pianoDoor", v);
		var cyl = v.cylinderTarget = Tch("cylinderTarget", v, false); var ht = Tch("handleTarget", v);
		var h = v.handle = Game.Piece<Rotator>("pianoHandleUsed", v, v); h.isEnabled = h.hintEnabled = false; h.axis = Vector3.forward; h.maxAngle = 180;
		Book(v); Sounds.instance.clips = Sounds.instance.clips.Concat(Enumerable.Range(0, 4).Select(k => AudioClip.Create("pianoTune" + k, 1, 1, 1, false))).ToArray();
		// Opening the door enables the cylinder target. A handle-target tap before the cylinder
		// leaves the handle off, and the cylinder tap turns it on.
		Open(l, 0); Drag(door, 100); False(door.isEnabled || door.hintEnabled); True(cyl.isEnabled && cyl.hintEnabled);
		Game.Tap(ht); Run(1); False(h.isEnabled);
		Game.Tap(cyl); True(h.isEnabled && h.hintEnabled);
		// Turned 10 degrees, short of the snap threshold.
		Turn(h, 10, 0.3f); Equal(1, Tunes()); Run(0.2f); Equal(2, Tunes());
		// Released after two tunes have played, the handle keeps its 10 degrees.
		Release(h.gameObject); Run(1); Equal(10, h.currentAngle, 1);
		// A 90 degree turn, once released, ends at maxAngle 180.
		Turn(h, 90, 1f); Release(h.gameObject); Run(2); Equal(180, h.currentAngle);
		// From midway, pulling a book 50 pixels to either end disables it and enables the puzzle
		// touch.
		Drag(v.book, 50, false); False(v.book.isEnabled || v.book.hintEnabled); True(v.puzzleTouch.isEnabled);
		var w = (PianoView)l.views[1]; Book(w); Open(l, 1); Drag(w.book, -50); True(w.puzzleTouch.isEnabled);
	}

	static void Put(Draggable d, float x) { Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(x, 2.03f)); Move(d, p, p); }

	[Fact]
	public void BackyardDetectorLightsMarkAndItem()
	{
		Level l = Boot(1, typeof(BackyardView)); var v = (BackyardView)l.views[0]; var inv = Inventory.instance; const string MD = "MetalDetector06";
		v.doUpdate = true; v.mark = Obj(v, false); var red = v.redLight = Obj(v, false); var green = v.greenLight = Obj(v, false);
		// The detector is limited to ±9 on each axis and starts at x -3.5 with its item selected;
		// opening shows red.
		var d = v.metalDetector = Game.Piece<Draggable>("metalDetectorUsed", v); d.restrictionsMin = -(d.restrictionsMax = 9 * Vector3.one);
		d.transform.localPosition = new Vector3(-3.5f, 2.03f); inv.CollectItem(MD, Vector2.zero); inv.SelectItem(0);
		Open(l, 0); True(red.activeSelf && !green.activeSelf);
		// Leaving keeps the item in slot 0 but deselects it.
		l.GoBack(); Equal(0, inv.GetSlotPositionOfType(MD)); Null(inv.GetSelectedItemType());
		// At x -6 green shows without the mark. At -6.4 the mark shows and the detector disables,
		// UpdateDetectorState yields one completion, and leaving removes the item.
		Open(l, 0); Put(d, -6f); True(green.activeSelf && !red.activeSelf && !v.mark.activeSelf);
		Put(d, -6.4f); True(v.mark.activeSelf && !d.isEnabled); v.UpdateDetectorState(); Same(v, Single(done));
		l.GoBack(); Equal(-1, inv.GetSlotPositionOfType(MD));
	}

	[Fact]
	public void BagCabinetsAndCurtain()
	{
		Level l = Boot(3, typeof(BagView), typeof(CabinetsView), typeof(CurtainView)); var bag = (BagView)l.views[0];
		bag.cylinder = Tch("cyl", bag, false); (bag.bagPart, bag.bagPart2) = (Obj(bag), Obj(bag)); var top = Tch("bagTop", bag);
		// Tapping the bag top enables the cylinder and turns both parts to 14.5 degrees about y.
		Open(l, 0); Game.Tap(top); Run(1); True(bag.cylinder.isEnabled);
		Equal(14.5f, bag.bagPart.transform.localEulerAngles.y, 2); Equal(14.5f, bag.bagPart2.transform.localEulerAngles.y, 2);

		var cab = (CabinetsView)l.views[1]; var f = new[] { "g", "f", "f1", "f2" }.Select(n => Tch(n, cab, false)).ToArray();
		(cab.glimpse, cab.fuse, cab.fuse1, cab.fuse2) = (f[0], f[1], f[2], f[3]);
		var doors = new[] { "cabinetDoor", "cabinetDoor002", "cabinetDoor004" }.Select(n => Sl(n, cab)).ToArray();
		var books = new[] { Tch("book027", cab), Tch("book026", cab) };
		// A 30 pixel pull leaves the third door enabled. Full pulls on all three show the glimpse
		// and first fuse, and both books then enable the last two fuses.
		Open(l, 1); Drag(doors[2], 30); True(doors[2].isEnabled && !f[0].isEnabled);
		foreach (var d in doors)
			Drag(d, 100);
		All(doors, d => False(d.isEnabled)); True(f[0].isEnabled && f[0].hintEnabled && f[1].isEnabled && !f[2].isEnabled && !f[3].isEnabled);
		Game.Tap(books[0]); Game.Tap(books[1]); True(f.Skip(2).All(t => t.isEnabled && t.hintEnabled));

		var cur = (CurtainView)l.views[2]; var c = cur.curtain = Obj(cur); var s = cur.curtainSlider = Sl("curtainSlider", cur);
		// Halfway, the curtain scale sits halfway from 0.9293094 to 0.18. At the end, on release,
		// the slider disables and the scale is 0.18.
		Open(l, 2); Drag(s, 50, false); Equal(Mathf.Lerp(0.9293094f, 0.18f, 0.5f), c.transform.localScale.y, 2);
		Input.mousePosition += new Vector3(50, 0); Run(1); Release(s.gameObject); Run(1);
		False(s.isEnabled); Equal(0.18f, c.transform.localScale.y, 2);
	}

	[Fact]
	public void MarkPhoneAndDoors()
	{
		Level l = Boot(28, typeof(MarkView), typeof(PhoneView), typeof(DoorsView)); var mk = (MarkView)l.views[0];
		mk.openViewInteractable = Game.Piece<Interactable>("iv", l); (mk.ground, mk.mark) = (Obj(mk), Obj(mk));
		mk.openCloseUpTarget = Tch("oc", mk, false); mk.glimpse = Tch("g", mk, false); mk.key = Tch("k", mk, false); var dig = Tch("markTarget", mk);
		// Digging hides ground and mark, sets the interactable's reactionId to "33" and enables
		// the close-up and hints.
		Open(l, 0); Game.Tap(dig); False(mk.ground.activeSelf || mk.mark.activeSelf); Equal("33", mk.openViewInteractable.reactionId);
		True(mk.openCloseUpTarget.isEnabled && mk.glimpse.hintEnabled && mk.key.hintEnabled);

		var ph = (PhoneView)l.views[1]; var call = ph.startCutSceneTarget = Tch("startCutSceneTarget", ph);
		// The call opens view 27 and closes the phone; GoBack closes both.
		Open(l, 1); Game.Tap(call); True(On(l.views[27])); False(On(ph) || call.hintEnabled);
		l.GoBack(); False(On(ph) || On(l.views[27]));

		var dv = (DoorsView)l.views[2]; var ci = dv.curtainInteractable = Game.Piece<Interactable>("curtain", l);
		// Even after being disabled and deactivated, the curtain interactable gets its collider
		// back.
		ci.Enable(false); ci.Activate(false); dv.ActivateCurtainInteractable(); True(ci.collider.enabled);
	}
}
