/*
 * Runs the piano view. Dragging the book to either end enables the puzzle touch, and snapping the
 * door fully open enables the cylinder target. The handle becomes usable once both the handle and
 * the cylinder are in, in either order, because both placements call HandlePut and HandlePut
 * checks isCylinderPlaced. Turning the handle plays random tunes, at most one per cooldown.
 */
using System.Collections;
using UnityEngine;

public class PianoView : View {
    static float BOOK_MAX_PROGRESS = 0.98f;
    static float BOOK_MIN_PROGRESS = 0.02f;

    static string DOOR_SLIDER = "pianoDoor";
    static string HANDLE_TARGET = "handleTarget";
    static string CYLINDER = "cylinderTarget";
    static string HANDLE_ROTATOR_ID = "pianoHandleUsed";

    public Slider book;
    public Touchable puzzleTouch;

    public Touchable cylinderTarget;
    public Rotator handle;

    bool isCylinderPlaced;
    private bool canPlayTune = true;
    private WaitForSeconds pianoTuneCD;

    public float pianoTuneCDTime = 0.4f;

    internal override void Init() {
        base.Init();

        // Created once, so changing pianoTuneCDTime after Init has no effect.
        pianoTuneCD = new WaitForSeconds(pianoTuneCDTime);
    }

    public override void ReceiveComponentEvent(BaseComponent component, ComponentEventType evt, object value) {
        base.ReceiveComponentEvent(component, evt, value);

        if(component.componentId == DOOR_SLIDER && evt == ComponentEventType.Snap && component.progress == 1f) {
            component.Enable(false,true);
            cylinderTarget.Enable(true,true);
            Level.instance.EnableHint(component, false);
            Level.instance.EnableHint(cylinderTarget, true);
        } else if (component.componentId == HANDLE_TARGET) {
            LeanTween.moveLocalX(handle.gameObject, 0.1152887f, 0.5f).setDelay(0.3f).setEaseOutCubic().setOnComplete(HandlePut);
        } else if (component.componentId == CYLINDER) {
            CylinderPlaced();
            // If the handle went in first, this second HandlePut enables it now.
            HandlePut();            
        } else if (component.componentId == HANDLE_ROTATOR_ID && evt == ComponentEventType.Stop) {
            // maxAngle minus 0.9 of maxAngle is a tenth of it; with maxAngle 90, a release at 9 or
            // more sets the target to 90.
            if (handle.currentAngle >= handle.maxAngle - handle.maxAngle * 0.9f) {
                handle.targetAngle = handle.maxAngle;
            }
        } else if (component.componentId == HANDLE_ROTATOR_ID && evt == ComponentEventType.Update) {
            TryPlayingPianoTune();           
        }
    }

    private void TryPlayingPianoTune() {
        if (!canPlayTune) { return; }

        PlayRandomTune();
        StartCoroutine(PianoTuneCD());
    }

    private IEnumerator PianoTuneCD() {
        canPlayTune = false;
        yield return pianoTuneCD;
        canPlayTune = true;
    }

    void PlayRandomTune() {
        // The integer upper bound is exclusive, so the ids run from pianoTune0 to pianoTune3.
        var random = Random.Range(0, 4);
        var id = "pianoTune" + random;
        Sounds.instance.Play(id, 0.4f);
    }

    void HandlePut() {
        Sounds.instance.Play("stoneImpact",0.5f);
        if (isCylinderPlaced) {
            handle.Enable(true, true);
            Level.instance.EnableHint(handle);
        }
    }

    void CylinderPlaced() {
        isCylinderPlaced = true;
    }

    void Update() {
        if(!book.isEnabled) { return; }

        // Checked each frame while the book is enabled; reaching 0.02 or 0.98 locks the book.
        if(book.currentProgress <= BOOK_MIN_PROGRESS || book.currentProgress >= BOOK_MAX_PROGRESS) {
            book.Enable(false,true);
            puzzleTouch.Enable();
            Level.instance.EnableHint(book, false);
        }
    }
}
