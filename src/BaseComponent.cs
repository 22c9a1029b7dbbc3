/*
 * Base class for interactive scene objects. On Start it makes sure a collider exists, adding a
 * BoxCollider if none is found. It then resolves each listener GameObject to its
 * IComponentEventReceiver, defaults componentId to the object's name, and finally calls the
 * virtual Init hook that subclasses override. Subclasses report changes through DispatchEvent,
 * which forwards the event type to every resolved receiver together with the current value, a
 * vector or a string. For every type except Update, it also notifies Level.instance.HintEvent.
 * Enable and Activate both feed the collider's enabled flag, and Kill disables the object before
 * destroying it, optionally after a fade.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class BaseComponent : MonoBehaviour
{
    /// <summary>
    /// Filled in Start at the same indices as listeners. A listener without the interface leaves a
    /// null slot, which the dispatch loops skip.
    /// </summary>
    public IComponentEventReceiver[] listenerScripts;
    [Space(10)]
    [Header("Base Component Settings")]
    [Space(10)]
    public GameObject[] listeners;
    public bool isUI;
    public bool disableHintOnTap;
    [HideInInspector]
    public new Collider collider;
    public Vector2 colliderScale;
    public Vector2 colliderOffset;
    private MeshRenderer mesh;
    public float progress;
    public float currentProgress;
    public float value;
    public float minValue;
    /// <summary>
    /// The collider is on only while both isEnabled and isActivated are true, so clearing either
    /// stops mouse input.
    /// </summary>
    public bool isEnabled = true;
    public bool isActivated = true;
    public bool doUpdate = true;
    public bool hasHint = true;
    public bool hintEnabled = true;
    public float maxValue = 100;
    public string componentId;

    public enum ComponentEventType
    {
          Start //property sequence start
		, Stop //property sequence stop
		, Update //property changed
		, Snap //property changed
		, Action //clicked, dropped
        , Enter
        , Exit
        , Give
	}


    // Use this for initialization
    void Start() 
	{
		// A found collider is reused with its own shape; only objects lacking one get a default
		// BoxCollider.
		collider = gameObject.GetComponent<Collider>();
        if (collider == null)
            collider = gameObject.AddComponent<BoxCollider>();

        UpdateCollider();

        listenerScripts = new IComponentEventReceiver[listeners.Length];

        for (int i = 0; i < listeners.Length; i++)
        {
            listenerScripts[i] = listeners[i].GetComponent<IComponentEventReceiver>();
        }

        // A null or empty id falls back to the object name, so a GameObject named Box gets
        // componentId Box, which Character.Say uses as a text key prefix.
        if (componentId == null || componentId == string.Empty)
            componentId = gameObject.name;

        // Init runs last, so overrides already see the collider, receivers and id set up.
        Init();
	}

	internal void DispatchEvent(ComponentEventType type)
	{
        // Until Start has run there are no receivers, so events sent earlier are dropped.
        if (listenerScripts == null)
            return;

        for (int i = 0; i < listenerScripts.Length; i++)
        {
            if (listenerScripts[i] != null)
                listenerScripts[i].ReceiveComponentEvent(this, type, value);
        }

        // Update events are skipped for hints because several subclasses send them every frame.
        // Any exception from the hint call is swallowed so listeners have already been served and
        // dispatch never fails.
        if (type != ComponentEventType.Update)
        {
            try
            {
                Level.instance.HintEvent(this);
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Same routing as the value overload, but receivers get the given vector instead of value.
    /// </summary>
    internal void DispatchEvent(ComponentEventType type, Vector3 val)
    {
        if (listenerScripts == null)
            return;

        for (int i = 0; i < listenerScripts.Length; i++)
        {
            if (listenerScripts[i] != null)
                listenerScripts[i].ReceiveComponentEvent(this, type, val);
        }

        if (type != ComponentEventType.Update)
        {
            try
            {
                Level.instance.HintEvent(this);
            }
            catch (Exception) { }
        }
    }

    internal void DispatchEvent(ComponentEventType type, string val)
    {
        if (listenerScripts == null)
            return;

        for (int i = 0; i < listenerScripts.Length; i++)
        {
            if (listenerScripts[i] != null)
                listenerScripts[i].ReceiveComponentEvent(this, type, val);
        }

        if (type != ComponentEventType.Update)
        {
            try
            {
                Level.instance.HintEvent(this);
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// keepUpdating is stored in doUpdate, which subclass Update loops check, so a component can be
    /// disabled for input yet keep animating.
    /// </summary>
    public void Enable(bool flag = true, bool keepUpdating = true)
	{
		isEnabled = flag;
        doUpdate = keepUpdating;
        UpdateCollider();

        OnEnabled(isEnabled);
	}

    public void Activate(bool flag)
    {
        isActivated = flag;
        UpdateCollider();
    }

    private void UpdateCollider()
    {
        if (collider != null)
        {
            // Example: isActivated true and isEnabled false gives a disabled collider, so
            // OnMouseDown and OnMouseUp no longer fire.
            collider.enabled = isActivated && isEnabled;
        }
    }

    public virtual void OnEnabled(bool flag)
	{
		
	}

    internal virtual void Init()
    {
    }

    public virtual void Finish()
    {

    }

    /// <summary>
    /// Enable(false) comes first so the object takes no input while fading. With instant false, the
    /// renderer gets the fade material and its alpha tweens to 0 over 0.2 s before
    /// KillEffectComplete destroys it.
    /// </summary>
    public void Kill(bool instant = true)
    {
        Enable(false);
        if (instant)
            Destroy(gameObject);
        else
        {
            gameObject.GetComponent<Renderer>().material = Main.instance.settings.fadeMaterial;
            LeanTween.alpha(gameObject, 0, 0.2f).setOnComplete(KillEffectComplete);
        }
    }

    private void KillEffectComplete()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Passing true returns false without a raycast. Otherwise it raycasts the current EventSystem
    /// at the mouse position and reports whether any UI element was hit.
    /// </summary>
    public static bool IsPointerOverUIObject(bool ui = false)
    {
        if (ui)
            return false;

        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
}
