using UnityEngine;

/// <summary>
/// A tap spot of the level. On release it hands itself to the level: reactionId "exit" leaves
/// the level, any other value is the id of the view to open.
/// </summary>
public class Interactable : BaseComponent
{
    public string reactionId;

    void OnMouseUp()
    {
        if (!isEnabled || Gestures.inGesture)
            return;

        if (Level.instance.IsPointerOverUIObject())
            return;

        Level.instance.Interact(this);

        DispatchEvent(ComponentEventType.Action);
    }
}
