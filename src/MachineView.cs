/*
 * Runs a two-stage machine puzzle. Each fuse placed raises count from 5; at 8, the lit lights
 * blink and a 3 second lockout starts. After that, pressing the button plays the current combo,
 * blinking machine lights one per second. The player clicks the lights in that order: a wrong
 * click resets the attempt, and a finished combo lights its green lamp and moves on. After the
 * fourth combo the machine turns on and the puzzle completes.
 */
using UnityEngine;

public class MachineView : Puzzle {
    static string FUSE_TARGET = "fuseTarget";
    static string BUTTON = "goButton";

    public GameObject[] greenLightsLit;
    public GameObject[] greenLightsUnlit;

    public Blinkable[] litLights;

    public MachineLight[] machineLights;

    public Touchable buttonTouch;

    public Animator lightningAnim;

    int count;

    int[][] combos = new int[4][];

    int currentCombo;
    int currentIndex;
    bool enablingPuzzle;
    bool showingCombo;

    bool buttonPressed;

    internal override void Init() {
        base.Init();

        // Each light gets its owning puzzle and its array index, which OnUpdate compares with the
        // combo entries.
        for(int i = 0; i < machineLights.Length; i++) {
            var machineLight = machineLights[i];
            machineLight.main = this;
            machineLight.position = i;
        }

        // Entries index machineLights, so that array needs at least eight lights to reach index 7.
        combos[0] = new int[3] { 7, 2, 5 };
        combos[1] = new int[4] { 3, 5, 1, 4 };
        combos[2] = new int[5] { 4, 3, 6, 2, 1 };
        combos[3] = new int[6] { 5, 6, 4, 1, 3, 2 };

        // Three fuse placements bring this to the 8 that unlocks the sequence.
        count = 5;
    }

    internal override void Open() {
        base.Open();

        // While the view is open, the lightning animator is paused and its light is held at 1.2
        // intensity; Close resumes the animator.
        if (lightningAnim != null) { lightningAnim.enabled = false; }
        if (lightningAnim != null) { lightningAnim.GetComponent<Light>().intensity = 1.2f; }
    }

    internal override void Close() {
        base.Close();

        if (lightningAnim != null) { lightningAnim.enabled = true; }
    }

    public override void ReceiveComponentEvent(BaseComponent component, ComponentEventType evt, object value) {
        base.ReceiveComponentEvent(component, evt,value);

        if(component.componentId.Contains(FUSE_TARGET)) {
            // Slides the target's object to local z -0.022 after 0.3 seconds; FusePut then counts
            // the fuse.
            LeanTween.moveLocalZ(((Touchable)component).targetObject, -0.022f, 0.6f).setEaseOutCubic().setOnComplete(FusePut).setDelay(0.3f);
        }

        if(component.componentId == BUTTON) {
            PushButton();
        }
    }

    void FusePut() {
        Sounds.instance.Play("stoneImpact",1f, true);
        count ++ ;
        if(count == 8 && !enablingPuzzle) {
            enablingPuzzle = true;
            Level.instance.EnableHint(this);
            foreach(var blinkable in litLights) {
                blinkable.Activate(0.5f, false, 0.3f, 7);
            }
            Invoke("PuzzleEnabled", 3f);
        }
    }

    void PuzzleEnabled() { enablingPuzzle = false; }

    void PushButton() {
        buttonPressed = true;
        // Before all fuses are in, or during the lockout, a press only dips and raises the button.
        if(count < 8 || enablingPuzzle) {
            LeanTween.moveLocalY(buttonTouch.gameObject, -0.11f, 0.3f).setEaseOutCubic();
            ResetButton();
        }else {
            showingCombo = true;
            LeanTween.moveLocalY(buttonTouch.gameObject, -0.11f, 0.3f).setEaseOutCubic().setOnComplete(ShowCombo);
        }
    }

    void ResetButton() {
        buttonPressed = false;
        LeanTween.moveLocalY(buttonTouch.gameObject, -0.002101898f, 0.3f).setDelay(0.6f).setEaseOutCubic().setOnComplete(()=> {
            buttonTouch.Enable(true, true);
        });
    }

    void ShowCombo() {
        for(int i = 0; i < combos[currentCombo].Length; i ++) {
            // Blink's delay is the step index, so for combo 0 light 7 glows from 0 to 1 s, light 2
            // from 1 to 2 s and light 5 from 2 to 3 s.
            machineLights[combos[currentCombo][i]].Blink(i);
        }

        // Clicks are ignored until the combo has played, at one second per step.
        Invoke("ComboShowed", combos[currentCombo].Length);
    }

    void ComboShowed() {
        showingCombo = false;
    }

    internal override void OnUpdate(IPuzzlePart puzzlePart = null) {
        base.OnUpdate(puzzlePart);

        // Clicks count only after a button press; ResetButton clears buttonPressed, so each
        // failure or finished combo needs a new press.
        if(showingCombo || !buttonPressed) { return; }

        MachineLight machineLight = (MachineLight)puzzlePart;
        machineLight.Toggle();


        int index = machineLight.position;

        if(index != combos[currentCombo][currentIndex]) {
            Sounds.instance.Play("wrong",0.5f, true);
            ResetPuzzle();
            return;
        } 
        
        currentIndex++;
        Sounds.instance.Play("ElectricPulse",0.7f, true);

        if(currentIndex >= combos[currentCombo].Length) {
            ResetPuzzle();
            ToggleGreenLight(currentCombo, true);
            currentCombo++;
            if(currentCombo == combos.Length) {
                Invoke("TurnOnMachine", 0.3f);
                OnComplete();
            }
        }
    }

    void TurnOnMachine() {
        Sounds.instance.Play("MachineTurnOn",0.8f, true);
    }


    /// <summary>
    /// Lights go out after 0.5 s, so the last clicked light is still seen briefly.
    /// </summary>
    void ResetPuzzle() {
        Invoke("ResetLights", 0.5f);
        ResetButton();
        currentIndex = 0;
    }

    void ToggleGreenLight(int index, bool flag) {
        greenLightsLit[index].SetActive(flag);
        greenLightsUnlit[index].SetActive(!flag);
        Sounds.instance.Play("chargeUpSemi",0.5f);
    }

    void ResetLights() {
        foreach (var part in machineLights) {
            if (part.active) {
                part.Toggle();
            }
        }
    }

    public override void SkipPuzzle() {
        base.SkipPuzzle();
        // canSkip is read after the base call, and completion also needs every fuse placed.
        if(!canSkip) { return; }
        for(int i = 0; i < combos.Length; i ++) {
            ToggleGreenLight(i, true);
        }

        if (count >= 8) {
            Sounds.instance.Play("MachineTurnOn",0.8f, true);
            OnComplete();
        }
    }
}
