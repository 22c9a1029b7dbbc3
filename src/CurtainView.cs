/*
 * Shrinks a curtain's Y scale as its slider is dragged. The slider is locked once it snaps at full
 * progress, which freezes the curtain at its final scale.
 */
using UnityEngine;

public class CurtainView : View {
    static string CURTAIN_SLIDER = "curtainSlider";

    static float CURTAIN_MIN_SCALE = 0.9293094f;
    static float CURTAIN_MAX_SCALE = 0.18f;
    static float CURTAIN_THRESHHOLD = 0.98f;

    public GameObject curtain;

    public Slider curtainSlider;



    public override void ReceiveComponentEvent(BaseComponent component, ComponentEventType evt, object value) {
        base.ReceiveComponentEvent(component, evt, value);

        if(component.componentId == CURTAIN_SLIDER && evt == ComponentEventType.Snap && curtainSlider.progress == 1f) {
            curtainSlider.Enable(false,true);
        }
    }

    void Update() {
        if(!curtainSlider.isEnabled) { return; }

        // Progress 0 gives 0.929, progress 1 gives 0.18, and 0.5 gives about 0.555.
        var scale = Mathf.Lerp(CURTAIN_MIN_SCALE, CURTAIN_MAX_SCALE, curtainSlider.currentProgress);
        curtain.transform.localScale = new Vector3(curtain.transform.localScale.x, scale, curtain.transform.localScale.z);
    }
}
