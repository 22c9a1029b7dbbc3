/*
 * Works as a pin-combination lock. Every pin change calls OnUpdate, which plays an unlock sound
 * and completes the puzzle once each pin's toggled state equals the combination.
 */
using System.Linq;
using UnityEngine;

public class PianoLockView : Puzzle {
    public PianoPin[] pins;
    bool[] combo;

    internal override void Init() {
        base.Init();

        foreach (var pin in pins) {
            pin.main = this;
        }

        // Sixteen pins must be on and the rest off; index 28 needs at least 29 pins.
        combo = new bool[pins.Length];
        combo[2] = true;
        combo[3] = true;
        combo[5] = true;
        combo[7] = true;
        combo[10] = true;
        combo[11] = true;
        combo[12] = true;
        combo[13] = true;
        combo[15] = true;
        combo[16] = true;
        combo[18] = true;
        combo[19] = true;
        combo[20] = true;
        combo[23] = true;
        combo[25] = true;
        combo[28] = true;
    }

    internal override void OnUpdate(IPuzzlePart puzzlePart = null) {
        base.OnUpdate(puzzlePart);

        if(isComplete || pins.Where((t, i) => t.toggled != combo[i]).Any()) { return; }

        Sounds.instance.Play("unlock2", 1f);
        OnComplete();
    }

    public override void SkipPuzzle() {
        base.SkipPuzzle();

        // Each UpdateMaterial call runs OnUpdate, so the match check succeeds at the latest on the
        // last pin, unless isComplete is already set.
        for(int i = 0; i < pins.Length; i ++) {
            pins[i].toggled = combo[i];
            pins[i].UpdateMaterial();
        }
    }
}
