/*
 * Shows text keyed by componentId plus state when clicked, and accepts one inventory item through
 * Give. Give succeeds only when the selected inventory item's type equals itemToGive; it then
 * marks gotItem, dispatches Give, notifies the hint system and plays a delayed sound. hintEnabled
 * follows whether the item is still wanted and held, recomputed on each click, on state changes
 * and on item collection.
 */
using UnityEngine;

public class Character : BaseComponent
{
    public int state;
    public bool gotItem;
    public string itemToGive = string.Empty;
    public bool disableHintOnGiveItem = true;
    public bool shouldEnableHintOnItemCollect;

    internal override void Init()
    {
        base.Init();
        // Subscribed in Init and removed in OnDestroy, so the handler lives as long as the object.
        EventManager.OnInventoryEvent += HandleInventoryEvent;
    }

    private void OnDestroy()
    {
        EventManager.OnInventoryEvent -= HandleInventoryEvent;
    }

    private void HandleInventoryEvent(EventManager.InventoryEventType type, InventoryItem item)
    {
        // Picking up the wanted item re-enables the hint only when shouldEnableHintOnItemCollect
        // is set.
        if (type == EventManager.InventoryEventType.CollectItem && item.type == itemToGive && shouldEnableHintOnItemCollect)
            hintEnabled = true;
    }

	public void OnMouseDown()
	{
		if (Level.instance.IsPointerOverUIObject())
			return;

		Interact ();
	}

	internal virtual void Interact()
	{
		Say ();

		// The hint stays on only while the item is not yet given and the inventory holds a slot of
		// that type; an index of -1 means no such slot.
		if (gotItem)
			hintEnabled = false;
		else
        {
            if (Inventory.instance.GetSlotPositionOfType(itemToGive) > -1)
            {
                hintEnabled = true;
            }
            else
            {
                hintEnabled = false;
            }
        }
             
			

		DispatchEvent (BaseComponent.ComponentEventType.Action);

        Sounds.instance.Play("Click", 0.8f);
    }

    public void SetState(int s = 0)
	{
		state = s;

        if (disableHintOnGiveItem)
		    hintEnabled = !gotItem;
	}

	internal void Say()
	{
		// Example: componentId Box with state 2 looks up the key Box2. Nothing is shown when the
		// lookup returns NULL_TEXT.
		var text = Language.GetText (this.componentId + state);
		if (text != Language.NULL_TEXT)
			LevelUI.instance.DisplayMessage (text);
	}

    internal void Get(string itemId)
    {
        if (itemId == null || itemId == string.Empty)
            return;

        Inventory.instance.CollectItem(itemId, Utils.WorldToCanvasPosition(gameObject.transform.position));
    }

	internal bool Give(string itemId = "")
	{
		// An empty argument keeps the configured itemToGive, so callers may pass a different item
		// or none.
		itemToGive = itemId == string.Empty ? itemToGive : itemId;

		if (Inventory.instance.GetSelectedItemType() == itemToGive)
		{
			gotItem = true;
            
            if (disableHintOnGiveItem)
			    hintEnabled = false;

            DispatchEvent(ComponentEventType.Give);

            Level.instance.HintEvent(this);

            // Invoke finds the method by name, so renaming PlayGiveObjectSound silently drops the
            // sound.
            Invoke("PlayGiveObjectSound", 0.8f);

            return true;
		}

        return false;
    }

    void PlayGiveObjectSound()
    {
        Sounds.instance.Play("GiveObject", 0.6f);
    }
}
