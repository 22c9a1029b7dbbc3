using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The inventory bar: collected items in slots, one of which may be selected for use.
/// </summary>
public class Inventory : MonoBehaviour
{
    public static Inventory instance;

    /// <summary>
    /// Offset from one slot to the next, from the bar's own position.
    /// </summary>
    public Vector3 slotSpacing = new Vector3(0, -120f, 0);

    private List<InventoryItem> items = new List<InventoryItem>();
    private InventoryItem selectedItem;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The item's icon flies from fromPosition to its slot.
    /// </summary>
    public void CollectItem(string itemId, Vector2 fromPosition)
    {
        GameObject icon = new GameObject(itemId);
        icon.transform.SetParent(transform, false);
        icon.transform.position = fromPosition;

        InventoryItem item = icon.AddComponent<InventoryItem>();
        item.type = itemId;
        items.Add(item);

        FlyToSlot(items.Count - 1);

        EventManager.FireInventoryEvent(EventManager.InventoryEventType.CollectItem, item);
    }

    private void FlyToSlot(int slot)
    {
        LeanTween.move(items[slot].gameObject, transform.position + slotSpacing * slot, Config.inventoryItemCollectTime).setEaseOutCubic();
    }

    /// <summary>
    /// The player's tap on a slot.
    /// </summary>
    public void SelectItem(int slot)
    {
        if (slot >= 0 && slot < items.Count)
            selectedItem = items[slot];
    }

    /// <summary>
    /// The player drops the selected item on the item in slot: Combine fires for each of the two,
    /// the selected one first. The items stay; the level removes what it uses.
    /// </summary>
    public void CombineItem(int slot)
    {
        if (selectedItem == null || slot < 0 || slot >= items.Count || items[slot] == selectedItem)
            return;

        InventoryItem selected = selectedItem;
        InventoryItem target = items[slot];
        DeselectItem();
        EventManager.FireInventoryEvent(EventManager.InventoryEventType.Combine, selected);
        EventManager.FireInventoryEvent(EventManager.InventoryEventType.Combine, target);
    }

    public void DeselectItem()
    {
        selectedItem = null;
    }

    public string GetSelectedItemType()
    {
        return selectedItem == null ? null : selectedItem.type;
    }

    public int GetSlotPositionOfType(string type)
    {
        return items.FindIndex(item => item.type == type);
    }

    /// <summary>
    /// The items after the removed one move up a slot.
    /// </summary>
    public void RemoveItemOfType(string type)
    {
        int slot = GetSlotPositionOfType(type);
        if (slot == -1)
            return;

        InventoryItem item = items[slot];
        if (item == selectedItem)
            DeselectItem();

        items.RemoveAt(slot);
        Destroy(item.gameObject);

        for (int i = slot; i < items.Count; i++)
            FlyToSlot(i);
    }

    public void Clear()
    {
        foreach (InventoryItem item in items)
            Destroy(item.gameObject);

        items.Clear();
        DeselectItem();
    }
}
