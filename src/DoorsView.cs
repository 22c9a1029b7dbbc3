/*
 * Lets other code make the curtain interactable usable by enabling and activating it.
 */
using UnityEngine;

public class DoorsView : View {
    public Interactable curtainInteractable;

    public void ActivateCurtainInteractable() {
        curtainInteractable.Enable(true);
        curtainInteractable.Activate(true);
    }
}
