/*
 * Turns pointer drags over the collider into per-frame Update events carrying the mouse movement
 * since the last frame, scaled by sensitivity. A press released without any frame moving more than
 * 3 units sends a short pulse instead: +300 then -300 on x, scaled by reactPower, 0.2 s apart.
 */
using UnityEngine;

public class DragArea : BaseComponent
{
    private bool isDragging;
    private bool moved;
    private Vector3 startPosition;
    [SerializeField]
    private float sensitivity = 1;
    public float reactPower = 1;

    void OnMouseDown()
    {
        if (Level.instance.IsPointerOverUIObject())
            return;

        isDragging = true;
        moved = false;
        startPosition = Input.mousePosition;
        DispatchEvent(BaseComponent.ComponentEventType.Start);
    }

    void OnMouseUp()
    {
        isDragging = false;
        if (Level.instance.IsPointerOverUIObject())
            return;

        DispatchEvent(BaseComponent.ComponentEventType.Stop);

        if (!moved)
        {
            React();
        }
    }

    void React()
    {
        DispatchEvent(BaseComponent.ComponentEventType.Update, new Vector3(300 * reactPower, 0, 0));
        Invoke("ReactBack", 0.2f);
    }

    void ReactBack()
    {
        DispatchEvent(BaseComponent.ComponentEventType.Update, new Vector3(-300 * reactPower, 0, 0));
    }

    void Update()
    {
        if (isDragging)
        {
            Vector3 currentPosition = Input.mousePosition;
            Vector3 offset = (currentPosition - startPosition) * sensitivity;
            // Resetting the start each frame makes offset a per-frame delta, not a total since the
            // press.
            startPosition = currentPosition;

            // Example: a 2-pixel step at sensitivity 1 stays below 3, so slow drags can still end
            // as a tap.
            if (offset.magnitude > 3)
            {
                moved = true;
            }

            DispatchEvent(BaseComponent.ComponentEventType.Update, offset);
        }
    }
}
