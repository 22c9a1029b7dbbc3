/*
 * Reacts to cabinet doors and books. A door slider that snaps fully open is locked and may reveal
 * a glimpse or a fuse, and each of two books uncovers a fuse with a hint.
 */
using UnityEngine;

public class CabinetsView : View {
    static string DOOR_SLIDER = "cabinetDoor";
    static string DOOR_SLIDER_2 = "cabinetDoor002";
    static string DOOR_SLIDER_4 = "cabinetDoor004";
    static string LEFT_BOOK = "book027";
    static string RIGHT_BOOK = "book026";

    public Touchable glimpse;

    public Touchable fuse;
    public Touchable fuse1;
    public Touchable fuse2;

    public override void ReceiveComponentEvent(BaseComponent component, ComponentEventType evt, object value) {
        base.ReceiveComponentEvent(component, evt, value);

        // Contains matches every door id with this prefix, including the 002 and 004 variants, and
        // only a snap at full progress 1 counts.
        if(component.componentId.Contains(DOOR_SLIDER) && evt == ComponentEventType.Snap && component.progress == 1f) {
            component.Enable(false, true);
            if (component.componentId == DOOR_SLIDER_4) {
                glimpse.Enable(true, true);
                Level.instance.EnableHint(glimpse);
            }
            if(component.componentId == DOOR_SLIDER_2) {
                fuse.Enable(true, true);
            }
        }

        // An event of any type from either book enables its fuse.
        if (component.componentId == LEFT_BOOK) {
            fuse1.Enable(true, true);
            Level.instance.EnableHint(fuse1);
        }
        if (component.componentId == RIGHT_BOOK) {
            fuse2.Enable(true, true);
            Level.instance.EnableHint(fuse2);
        }
    }
}
