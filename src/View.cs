using UnityEngine;

/// <summary>
/// A close-up of the level. It is shown while open, and the level's camera looks at it.
/// </summary>
public class View : BaseComponent, IComponentEventReceiver
{
    [Space(10)]
    [Header("View Settings")]
    [Space(10)]
    public int id;
    /// <summary>
    /// Seconds a timed view, such as a cut scene, stays open; 0 keeps it open until closed.
    /// </summary>
    public float duration;
    public bool isFinal;

    public virtual void ReceiveComponentEvent(BaseComponent component, ComponentEventType evt, object value)
    {
    }

    internal virtual void Open()
    {
        gameObject.SetActive(true);
    }

    internal virtual void Close()
    {
        gameObject.SetActive(false);
    }
}
