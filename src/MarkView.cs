/*
 * Digs a hole when the mark target reports an event. The close-up target is enabled, ground and
 * mark are hidden, the view-opening interactable gets reaction id 33, and hints turn on for the
 * key and the glimpse.
 */
using UnityEngine;

public class MarkView : View {
    static string MARK_TARGET = "markTarget";

    public Interactable openViewInteractable;
    public GameObject ground;
    public GameObject mark;
    public Touchable openCloseUpTarget;

    public Touchable glimpse;
    public Touchable key;

    public override void ReceiveComponentEvent(BaseComponent component, ComponentEventType evt, object value) {
        base.ReceiveComponentEvent(component, evt, value);

        if(component.componentId == MARK_TARGET) {
            DigHole();
        }
    }

    void DigHole() {
        openCloseUpTarget.Enable(true, true);
        ground.SetActive(false);
        mark.SetActive(false);
        openViewInteractable.reactionId = "33";
        Level.instance.EnableHint(key, true);
        Level.instance.EnableHint(glimpse, true);
    }
}
