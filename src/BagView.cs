/*
 * Opens a bag when the component with id bagTop reports an event of any type: the cylinder becomes
 * usable and both bag halves swing 14.5 degrees about local Y over 0.7 seconds with an overshoot.
 */
using UnityEngine;

public class BagView : View {
    static string BAG = "bagTop";
    static float BAG_THRESHHOLD = -14.5f;

    public Touchable cylinder;

    public GameObject bagPart;
    public GameObject bagPart2;

    public override void ReceiveComponentEvent(BaseComponent component, ComponentEventType evt, object value) {
        base.ReceiveComponentEvent(component, evt, value);

        if (component.componentId == BAG) {
            OpenBag();
        }
    }

    void OpenBag() {
        cylinder.Enable(true,true);
        LeanTween.rotateAroundLocal(bagPart, new Vector3(0f, 1f, 0f), 14.5f, 0.7f).setEaseOutBack();
        LeanTween.rotateAroundLocal(bagPart2, new Vector3(0f, 1f, 0f), 14.5f, 0.7f).setEaseOutBack();
    }
}
