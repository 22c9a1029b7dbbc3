/*
 * When a component whose id contains deskTop reports an event of any type, enables the target
 * component and turns on its hint.
 */
using UnityEngine;

public class SchoolDeskView : View {
    static string DESK_TOP = "deskTop";

    public BaseComponent targetComponent;

    public override void ReceiveComponentEvent(BaseComponent component, ComponentEventType evt, object value) {
        base.ReceiveComponentEvent(component, evt, value);

        if (component.componentId.Contains(DESK_TOP)) {
            targetComponent.Enable(true,true);
            Level.instance.EnableHint(targetComponent, true);
        }
    }
}
