/*
 * Dispatches Action and a hint event when the inventory raises the configured event type for an
 * item whose type equals itemId. It listens only while the component is enabled, via OnEnable and
 * OnDisable.
 */
using UnityEngine;
using System;

public class InventoryReactor : BaseComponent {
    public EventManager.InventoryEventType eventType;
    public string itemId;

    private void OnEnable()
    {
        EventManager.OnInventoryEvent += HandleInventoryEvent;
    }

    private void OnDisable()
    {
        EventManager.OnInventoryEvent -= HandleInventoryEvent;
    }

    private void HandleInventoryEvent(EventManager.InventoryEventType type, InventoryItem item)
    {
        if (type == eventType && item.type == itemId)
        {
            React();
        }
    }

    void React()
    {
        DispatchEvent(ComponentEventType.Action);
        Level.instance.HintEvent(this);
    }
}
