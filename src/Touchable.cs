    /*
     * Performs one action per touch, chosen by touchableType, then runs a shared completion step.
     * OpenView acts on mouse release and every other type on press. Both handlers ignore input
     * while disabled, during a gesture, or over UI. Completion plays soundId, toggles targetObject
     * and targetScript, may disable and destroy this object, and dispatches Action with itemUsed.
     */
    using UnityEngine;
using System.Collections.Generic;
using System;

public class Touchable : BaseComponent
{
    public TouchableType touchableType;
    [Space(10)]
    [Header("Touchable Settings")]
    [Space(10)]
	public string soundId = string.Empty;
	public bool fade = false;
	public int viewId = 0;
	public GameObject targetObject;
	public BaseComponent targetScript;
	public bool destroyAfterAction = true;
    public bool disableAfterAction = true;
    public string itemId = "Handle01";
	public string itemUsed = string.Empty;
	public bool activateTargetObject = true;
	public bool enableTargetScript = true;
	public bool removeUsedItem = true;
    public enum TouchableType
    {
        Removeable,
        Pickable,
        Collectable,
        UseTarget,
        Normal,
        OpenView,
        Moveable
    }

    // Use this for initialization
    internal override void Init ()
	{
        base.Init();
    }

	void OnMouseUp()
	{
		// This guard lets only OpenView reach the switch below.
		if (!isEnabled || Gestures.inGesture || touchableType != TouchableType.OpenView)
			return;

		if (Level.instance.IsPointerOverUIObject())
			return;
		
		switch (touchableType)
		{
			case TouchableType.OpenView:
				Level.instance.OpenView (viewId);
				break;
		}

		ActionComplete ();
	}

	void OnMouseDown()
	{
		if (!isEnabled || Gestures.inGesture || touchableType == TouchableType.OpenView)
			return;

		if (Level.instance.IsPointerOverUIObject())
			return;

		// Normal has no case and goes straight to completion.
		switch (touchableType)
		{
            case TouchableType.Removeable:
                try
                {
                    // Any exception, including a missing Removable, is swallowed, so completion
                    // still runs.
                    GetComponent<Removable>().Remove();
                }
                catch (Exception) { }
                break;
            case TouchableType.Moveable:
                try
                {
                    GetComponent<Removable>().Move();
                }
                catch (Exception) { }
                break;
            case TouchableType.UseTarget:
				// Without the matching selected item the handler returns before ActionComplete, so
				// nothing happens.
				if (Inventory.instance.GetSelectedItemType() == itemId)
				{
					if (removeUsedItem)
						Inventory.instance.RemoveItemOfType (itemId);
				}
				else
					return;
				break;
			
			case TouchableType.Pickable:
				// A child named HintLocation sets where the collected item starts on the canvas;
				// otherwise the object's own position is used.
				var hintLocation = gameObject.transform.Find("HintLocation");
				hintLocation = hintLocation == null ? gameObject.transform : hintLocation;
				var pos = Utils.WorldToCanvasPosition(hintLocation.position);
				Inventory.instance.CollectItem(itemId, pos);
				break;
		
			case TouchableType.Collectable:
				var collectPos = Utils.WorldToCanvasPosition (gameObject.transform.position);
				LevelUI.instance.CollectMemory (itemId, collectPos);
				break;
		}

		ActionComplete ();
	}

	private void ActionComplete()
	{
        if (!string.IsNullOrEmpty (soundId))
			Sounds.instance.Play (soundId, 0.5f);

		if (targetObject != null)
			targetObject.SetActive (activateTargetObject);

		if (targetScript != null)
			targetScript.Enable (enableTargetScript);

		if (disableAfterAction)
			Enable (false);

		// fade true passes instant false, so the object fades for 0.2 s before being destroyed.
		// Unity defers Destroy, so the dispatch below still runs.
		if (destroyAfterAction)
			Kill (!fade);

		DispatchEvent (BaseComponent.ComponentEventType.Action, itemUsed);
    }

    /// <summary>
    /// Runs completion directly, without the touch checks.
    /// </summary>
    public void UseDroppedItem()
    {
        ActionComplete();
    }

    void UseItem()
    {
    }
}
