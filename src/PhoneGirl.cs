/*
 * Interact sets hintEnabled when the item has not yet been received and is in the inventory, then
 * dispatches an Action event instead of the base interaction. PlayFirstInteraction shows a
 * phone-camera overlay timed around a spoken line.
 */
using UnityEngine;

public class PhoneGirl : Character {
    public GameObject phoneCamCanvas;
    public Animator phoneCam;

    bool isFirstInteraction = true;

    internal override void Interact() {
        hintEnabled = !gotItem && Inventory.instance.GetSlotPositionOfType(itemToGive) > -1;
        DispatchEvent(ComponentEventType.Action, null);
    }

    void PlayFirstInteraction() {
        isFirstInteraction = false;

        phoneCamCanvas.SetActive(true);
        phoneCam.Play("PhoneCamWireFollow");

        // Say fires 5.25 s in, and the overlay closes at 9.05 s.
        Invoke("Say", 5.25f);

        Invoke("DisablePhoneCamCanvas", 9.05f);
    }

    void DisablePhoneCamCanvas() {
        phoneCamCanvas.SetActive(false);
    }
}
