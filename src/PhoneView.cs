/*
 * When the start target reports an event, opens view 27 and clears that target's hint.
 */
using UnityEngine;

public class PhoneView : View {
    static string CUT_SCENE_START_ID = "startCutSceneTarget";

    public Touchable startCutSceneTarget;

    static int CUT_SCENE_INDEX = 27;

    public override void ReceiveComponentEvent(BaseComponent component, ComponentEventType evt, object value) {
        base.ReceiveComponentEvent(component, evt, value);

        if(component.componentId == CUT_SCENE_START_ID) {
            Level.instance.OpenView(CUT_SCENE_INDEX, false);
            Level.instance.EnableHint(startCutSceneTarget, false);
        }
    }
}
