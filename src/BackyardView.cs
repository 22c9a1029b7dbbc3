/*
 * Runs a metal-detector search. Each frame while doUpdate is set, the detector's distance to a
 * fixed mark picks a red or green blinking light and sets how fast it blinks. Reaching the mark
 * reveals it and completes the puzzle. Blink reads the shared currentBlinkSpeed at every
 * half-cycle, so a change in distance takes effect on the next fade. Close removes the detector
 * item once the mark has been revealed.
 */
using UnityEngine;

public class BackyardView : Puzzle {
    private static string METAL_DETECTOR_ITEM = "MetalDetector06";
    private static string METAL_DETECTOR = "metalDetectorUsed";

    private static float DETECTION_THRESHHOLD = 0.2f;
    private static float GREEN_LIGHT_THRESHHOLD = 1f;
    private static float BLINK_SPEED_MIN = 0.5f;
    /// <summary>
    /// Never assigned here, so it holds the float default 0.
    /// </summary>
    private static float BLINK_SPEED_MAX;
    private static float BLINK_SPEED_THRESHHOLD = 0.04f;

    public bool doUpdate;

    public GameObject mark;
    public GameObject redLight;
    public GameObject greenLight;
    public Draggable metalDetector;

    private float currentBlinkSpeed = BLINK_SPEED_MIN;
    /// <summary>
    /// Local-space target that the detector's localPosition is measured against.
    /// </summary>
    private Vector2 markPosition = new Vector2(-6.48506f, 2.03f);
    private float blinkSpeed = 0.4f;
    private float markDistance;

    void Update() {
        if (!doUpdate) { return; }

        UpdateDetectorState();
    }

    public void UpdateDetectorState() {
        markDistance = Vector2.Distance(metalDetector.transform.localPosition, markPosition);
        // Distance 1 maps to 0 and 0.2 maps to 1, clamped outside that range; at distance 0.6 the
        // result is 0.5, which gives a blink duration of 0.25.
        var percentage = Mathf.InverseLerp(GREEN_LIGHT_THRESHHOLD, DETECTION_THRESHHOLD, markDistance);

        currentBlinkSpeed = Mathf.Lerp(BLINK_SPEED_MIN, BLINK_SPEED_MAX, percentage);

        // The !isComplete guard blocks a second completion, and this branch wins over the green
        // one whenever both distances hold.
        if (markDistance <= DETECTION_THRESHHOLD && !isComplete) {
            currentBlinkSpeed = 0.1f;
            mark.SetActive(true);
            metalDetector.Enable(false, true);
            OnComplete();
            // Stops the per-frame checks after the mark is found.
            doUpdate = false;

        } else if (markDistance <= GREEN_LIGHT_THRESHHOLD && !greenLight.activeSelf) {
            currentBlinkSpeed = 0.3f;
            greenLight.SetActive(true);
            redLight.SetActive(false);
            Blink(greenLight);
        } else if (markDistance > GREEN_LIGHT_THRESHHOLD && !redLight.activeSelf) {
            currentBlinkSpeed = BLINK_SPEED_MIN;
            greenLight.SetActive(false);
            redLight.SetActive(true);
            Blink(redLight);
        }
    }

    /// <summary>
    /// Alternates fades: a call with alpha 0 fades out, its completion fades in and beeps, then
    /// fades out again. The loop stops at the start of a fade-out if the light has been deactivated
    /// or the duration is below 0.04.
    /// </summary>
    void Blink(GameObject detectorLight, float alpha = 0f) {
        if (alpha == 0f) {
            if (!detectorLight.activeSelf || currentBlinkSpeed < BLINK_SPEED_THRESHHOLD) { return; }
        }

        LeanTween.alpha(detectorLight, alpha, currentBlinkSpeed).setOnComplete(()=> {
            if (alpha == 1f) {
                Sounds.instance.Play("uiBeep2", 0.4f);
            }
            Blink(detectorLight, alpha == 0f ? 1 : 0);
        });
    }

    internal override void Close() {
        base.Close();

        if (Inventory.instance == null) { return; }
        // A visible mark means the search succeeded, so the detector leaves the inventory.
        if (mark.activeSelf) {
            Inventory.instance.RemoveItemOfType(METAL_DETECTOR_ITEM);
        }
        if (Inventory.instance.GetSelectedItemType() == METAL_DETECTOR_ITEM) {
            Inventory.instance.DeselectItem();
        }
    }
}
