/*
 * Checks characters, guards, inventory, hints, sounds and small effects on a game that Game.Boot
 * rebuilds at the start of each test. Game.Piece adds a piece wired only to the given listeners
 * and steps one frame, and Game.Tap presses, releases and steps. The static shortcuts read the
 * singletons again on every call, so they follow whatever the latest Boot built.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using E = BaseComponent.ComponentEventType;

public class CharacterTests
{
	static Inventory I => Inventory.instance;
	/// <summary>
	/// Sources in component order: index 0 takes one-shot effects, and SoundsPlayByName shows index
	/// 1 looping the ambience music.
	/// </summary>
	static AudioSource Src(int i) => Sounds.instance.gameObject.GetComponents<AudioSource>()[i];
	static AudioSource Fx => Src(0);
	static string Played => Fx.played.Last().name;
	static Text M => LevelUI.instance.message;
	static string Sel => I.GetSelectedItemType();
	static void Get(string s) => I.CollectItem(s, default);
	/// <summary>
	/// A Recorder on a new child of p; passed to Game.Piece as a listener, it captures that piece's
	/// events in order.
	/// </summary>
	static Recorder R(Component p) => Game.Add<Recorder>("R", p);
	static void T(bool b) => Assert.True(b);
	static void F(bool b) => Assert.False(b);
	static void Eq<X>(X a, X b) => Assert.Equal(a, b);
	/// <summary>
	/// Passes when the points lie within 0.01 of each other, and the failure message prints both.
	/// </summary>
	static void Near(Vector3 a, Vector3 b) => Assert.True((a - b).magnitude < .01f, a + " " + b);
	static int Beeps => Fx.played.Count(c => c.name == "uiBeep2");

	[Fact]
	public void TappedCharacterSaysItsLine()
	{
		Level l = Game.Boot();
		Recorder r = R(l);
		Game.Tap(Game.Piece<Character>("zzz", l));
		Eq("", M.text);
		var c = Game.Piece<Character>("mib", l, r);
		Game.Tap(c);
		Eq("This area is restricted.", M.text);
		Eq(E.Action, r.types.Single());
		// The message is still shown at 1.8 s and gone by 2.1 s, so it hides somewhere in between.
		Engine.Run(1.8f);
		T(M.gameObject.activeSelf);
		Engine.Run(0.3f);
		F(M.gameObject.activeSelf);
	}

	[Fact]
	public void CharacterHintRules()
	{
		Level l = Game.Boot();
		Character a = Game.Piece<Character>("a", l), b = Game.Piece<Character>("b", l);
		a.itemToGive = b.itemToGive = "Card";
		a.shouldEnableHintOnItemCollect = true;
		Game.Tap(a);
		Game.Tap(b);
		F(a.hintEnabled || b.hintEnabled);
		// Only collecting the item a wants turns on its hint, because only a has
		// shouldEnableHintOnItemCollect; b gets its hint from a tap made while the item is held.
		Get("Nut");
		F(a.hintEnabled);
		Get("Card");
		T(a.hintEnabled && !b.hintEnabled);
		Game.Tap(b);
		T(b.hintEnabled);
		b.gotItem = true;
		Game.Tap(b);
		F(b.hintEnabled);
	}

	[Fact]
	public void GuardsTakeTheirItems()
	{
		Level l = Game.Boot();
		Recorder r = R(l);
		var v = Game.Add<GuardsView>("V", l);
		Guard a = Game.Piece<Guard>("mib", v, v, r), b = Game.Piece<Guard>("b", v, v);
		a.itemToGive = "Card"; b.itemToGive = "Coin";
		v.guards = new[] { a, b };
		Get("Card"); Get("Coin");
		// Slot 1 holds Coin, collected second, which a does not want, so a takes nothing, raises
		// no Give and only says its line.
		I.SelectItem(1);
		Game.Tap(a);
		F(a.gotItem || r.types.Contains(E.Give));
		Eq("This area is restricted.", M.text);
		I.SelectItem(0);
		Game.Tap(a);
		// The right item clears a's hint and sets state 1; the view completes only once b has its
		// item too.
		T(a.gotItem && !a.hintEnabled && !v.isComplete && a.state == 1 && r.types.Contains(E.Give));
		Engine.Run(1);
		Eq("GiveObject", Played);
		I.SelectItem(1);
		Game.Tap(b);
		T(v.isComplete);
		Game.Tap(a);
		Eq("Fine, you may pass.", M.text);
	}

	[Fact]
	public void DogGivenItsItemBarks()
	{
		var d = Game.Piece<Dog>("dog", Game.Boot());
		d.itemToGive = "Bone";
		// Without its item the dog only says its line; given the bone, it barks at volume 0.3.
		Game.Tap(d);
		Eq("Woof!", M.text);
		Get("Bone"); I.SelectItem(0);
		Game.Tap(d);
		T(d.gotItem && !d.isEnabled && d.state == 1);
		Eq("dogbark", Played);
		Assert.Equal(0.3f, Fx.playedVolumes.Last(), 3);
	}

	[Fact]
	public void PhoneGirlSetsHintAndActs()
	{
		Level l = Game.Boot();
		Recorder r = R(l);
		var g = Game.Piece<PhoneGirl>("mib", l, r);
		g.itemToGive = "Phone";
		Get("Phone");
		g.hintEnabled = false;
		Game.Tap(g);
		T(g.hintEnabled);
		Eq(E.Action, r.types.Single());
		Eq("", M.text);
		g.gotItem = true;
		Game.Tap(g);
		F(g.hintEnabled);
	}

	[Fact]
	public void CollectedItemFliesToItsSlot()
	{
		Game.Boot();
		InventoryItem got = null;
		// got follows every inventory event and is set to null by any event that is not
		// CollectItem, so it ends on the last item collected.
		EventManager.OnInventoryEvent += (t, i) => got = t == EventManager.InventoryEventType.CollectItem ? i : null;
		Get("A");
		// B starts at its screen point (100, 50), is still short of its slot at 0.3 s and sits at
		// (1800, 780) by 0.45 s, which is 120 below the Inventory object at (1800, 900).
		I.CollectItem("B", new Vector2(100, 50));
		Eq("B", got.type);
		Near(new Vector3(100, 50, 0), got.transform.position);
		Engine.Run(0.3f);
		T(got.transform.position.x < 1790);
		Engine.Run(0.15f);
		Near(new Vector3(1800, 780, 0), got.transform.position);
	}

	[Fact]
	public void InventorySelectRemoveClear()
	{
		Game.Boot();
		var it = new List<InventoryItem>();
		EventManager.OnInventoryEvent += (t, i) => it.Add(i);
		foreach (string s in new[] { "A", "B", "C" })
			Get(s);
		// Only slots 0 to 2 are filled, so selecting slot 3 selects nothing.
		I.SelectItem(3);
		Assert.Null(Sel);
		I.SelectItem(1);
		Eq("B", Sel);
		// Removing a type that is not held changes nothing; removing the selected B clears the
		// selection and moves C from slot 2 to slot 1.
		I.RemoveItemOfType("Z");
		I.RemoveItemOfType("B");
		Assert.Null(Sel);
		Eq(1, I.GetSlotPositionOfType("C"));
		Engine.Run(0.5f);
		// B's object reads false once destroyed, and C has moved to the slot-1 spot.
		F(it[1]);
		Near(new Vector3(1800, 780, 0), it[2].transform.position);
		// The selection follows the item, so removing A leaves C selected.
		I.SelectItem(1);
		I.RemoveItemOfType("A");
		Eq("C", Sel);
		I.DeselectItem();
		Assert.Null(Sel);
		I.SelectItem(0);
		I.Clear();
		Assert.Null(Sel);
		Engine.Step();
		Eq(-1, I.GetSlotPositionOfType("C"));
		F(it[2]);
	}

	[Fact]
	public void ReactorActsOnItsEventAndItem()
	{
		Level l = Game.Boot();
		Recorder r = R(l);
		var x = Game.Piece<InventoryReactor>("x", l, r);
		x.itemId = "Key";
		Get("Nut");
		Assert.Empty(r.types);
		Get("Key");
		Eq(E.Action, r.types.Single());
		var k = Game.Add<InventoryItem>("k");
		k.type = "Key";
		EventManager.FireInventoryEvent(EventManager.InventoryEventType.Combine, k);
		x.gameObject.SetActive(false);
		Get("Key");
		Assert.Single(r.types);
	}

	[Fact]
	public void HintPointsAtFirstPieceAndGoesWhenItActs()
	{
		Level l = Game.Boot();
		// A piece with its hint off is skipped, so the hint falls to the character, as GiveItem
		// with viewId -1 because the character sits directly under the level.
		Game.Piece<Touchable>("off", l).hintEnabled = false;
		var c = Game.Piece<Character>("mib", l);
		l.ShowHint();
		Assert.Same(c, l.hint.component);
		T(l.hint.hintType == Hint.HintType.GiveItem && l.hint.viewId == -1 && l.hint.name == "mib");
		Game.Tap(c);
		Assert.Null(l.hint);
	}

	[Fact]
	public void HintRules()
	{
		View v = null;
		// views[0] stays null, so V is views[1], the index the hint reports; V's own hasHint is
		// false.
		Level l = Game.Boot(1, null, x => { v = Game.Add<View>("V", x); v.hasHint = false; x.views = new[] { null, v }; });
		Game.Piece<Touchable>("d", v).isEnabled = false;
		Game.Piece<Touchable>("h", v).hasHint = false;
		Touchable u = Game.Piece<Touchable>("u", v), t = Game.Piece<Touchable>("t", l);
		u.touchableType = Touchable.TouchableType.UseTarget;
		l.ShowHint();
		Assert.Same(u, l.hint.component);
		T(l.hint.hintType == Hint.HintType.UseItem && l.hint.viewId == 1);
		u.DispatchEvent(E.Update);
		Assert.NotNull(l.hint);
		u.DispatchEvent(E.Action);
		Assert.Null(l.hint);
		T(u.hintEnabled);
		l.ShowHint();
		// Turning off the hint of a piece that is not shown keeps the current hint; turning off
		// the shown one clears it.
		l.EnableHint(t, false);
		Assert.NotNull(l.hint);
		l.EnableHint(u, false);
		Assert.Null(l.hint);
		l.EnableHint(t);
		l.ShowHint();
		Assert.Same(t, l.hint.component);
		Eq(Hint.HintType.Tap, l.hint.hintType);
		// With disableHintOnTap set, Action also switches t's hint off, which leaves no candidate
		// for the next ShowHint.
		t.disableHintOnTap = true;
		t.DispatchEvent(E.Update);
		T(t.hintEnabled);
		t.DispatchEvent(E.Action);
		Assert.Null(l.hint);
		F(t.hintEnabled);
		l.ShowHint();
		Assert.Null(l.hint);
	}

	[Fact]
	public void TrackedEventCarriesVersion()
	{
		Game.Boot();
		AnalyticsManager.TrackCustomEvent("X");
		var e = UnityEngine.Analytics.Analytics.events.Last();
		Eq("X", e.name);
		Eq(1, e.data["version"]);
	}

	[Fact]
	public void BlinkableBlinksLoopsAndStops()
	{
		var b = Game.Add<Blinkable>("B", Game.Boot());
		b.soundId = "uiBeep2";
		b.Activate(0.1f, false, 0.3f, 2);
		Engine.Run(2);
		// off, on (beep), off: 3 toggles, then none
		T(!b.gameObject.activeSelf && Beeps == 1);
		b.Activate(0, true, 0.1f);
		Engine.Run(2);
		T(Beeps > 8);
		b.Stop();
		int n = Beeps;
		Engine.Run(1);
		Eq(n, Beeps);
	}

	[Fact]
	public void RemovableRisesThenDrops()
	{
		Game.Boot();
		var r = Game.Add<Removable>("R");
		r.topPosition = new Vector3(0, 2, 0);
		r.bottomPosition = new Vector3(0, -3, 0);
		r.effectTime = 0.5f;
		r.Remove();
		Engine.Run(0.48f);
		T(r.transform.localPosition.y > 1.9f);
		Engine.Run(0.7f);
		Near(r.bottomPosition, r.transform.localPosition);
	}

	[Fact]
	public void AnimationSoundPlaysOnlyWhenActive()
	{
		Game.Boot();
		var a = Game.Add<AnimationSound>("A");
		a.id = "Woosh";
		a.volume = 0.7f;
		a.PlaySound();
		Eq("Woosh", Played);
		Assert.Equal(0.7f, Fx.playedVolumes.Last(), 3);
		a.gameObject.SetActive(false);
		a.PlaySound();
		Assert.Single(Fx.played, c => c.name == "Woosh");
	}

	[Fact]
	public void CollectAllBoxSlides()
	{
		Game.Boot();
		var b = LevelUI.instance.collectAllBox;
		Eq("Collect all the glimpses!", b.textbox.text);
		Near(new Vector2(0, 115), b.mask.sizeDelta);
		b.Show();
		Engine.Run(0.2f);
		Assert.InRange(b.mask.sizeDelta.x, 1, 499);
		Engine.Run(0.3f);
		Near(new Vector2(500, 115), b.mask.sizeDelta);
		b.Hide();
		Engine.Run(0.5f);
		Near(new Vector2(0, 115), b.mask.sizeDelta);
	}

	[Fact]
	public void ConfigInitPicksGooglePlay()
	{
		Config.RATE_ME_URL = "";
		Game.Boot();
		Eq(Config.RATE_ME_GOOGLE_PLAY, Config.RATE_ME_URL);
	}

	[Fact]
	public void GameCameraFollowsAndShakes()
	{
		var g = Game.Boot().gameCamera;
		var c = g.transform;
		g.target = Game.Add<Transform>("T", null, new Vector3(5, 0, 0));
		// w is where the camera comes to rest: the target minus ten units along the camera's
		// forward. One 0.1 s step moves it exactly halfway from p to w.
		Vector3 w = g.target.position - c.forward * 10, p = c.position;
		Engine.Step(0.1f);
		Near(Vector3.Lerp(p, w, 0.5f), c.position);
		Engine.Run(3);
		Near(w, c.position);
		g.Shake(0.3f, 1, 1);
		Engine.Step();
		T((c.position - w).magnitude > 0.01f);
		Engine.Run(3);
		Near(w, c.position);
	}

	[Fact]
	public void SoundsPlayByName()
	{
		Game.Boot();
		var s = Sounds.instance;
		s.Play("Click", 0.8f);
		Eq("Click", Played);
		Assert.Equal(0.8f, Fx.playedVolumes.Last(), 3);
		Eq(1f, Fx.pitch);
		// With the third argument true, the pitch moves off 1 but stays between 0.9 and 1.1.
		s.Play("Click", 1, true);
		T(Fx.pitch != 1 && Fx.pitch > 0.9f && Fx.pitch < 1.1f);
		int n = Fx.played.Count;
		// An unknown name plays nothing and logs a message that names it.
		s.Play("nope", 1);
		Eq(n, Fx.played.Count);
		Assert.Contains(Debug.messages, m => m.Contains("nope"));
		s.PlayAmbienceMusic("ambience", 0.3f);
		var mu = Src(1);
		T(mu.isPlaying && mu.loop && mu.clip.name == "ambience" && mu.volume == 0.3f);
		s.SetAmbienceMusicVolume(0.1f);
		Eq(0.1f, mu.volume);
	}
}
