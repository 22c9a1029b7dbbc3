/*
 * Makes the object follow the pointer in its parent's local space, each axis clamped to
 * restrictionsMin..restrictionsMax. It eases toward that target with SmoothDamp. Dragging only
 * moves targetPosition; the easing and an Update dispatch run every frame whether or not a drag is
 * active.
 */
using UnityEngine;

public class Draggable : BaseComponent
{
    [Space(10)]
    [Header("Draggable Settings")]
    [Space(10)]
    public Vector3 offset = new Vector3 (0, 0, 0);
	Vector3 screenPoint;
	public Vector3 restrictionsMin;
	public Vector3 restrictionsMax;

	[HideInInspector]
	public Vector3 targetPosition;
	Vector3 velocity = Vector3.zero;
    public string soundId = string.Empty;

    internal override void Init()
    {
        base.Init();

        // Starting the target at the current local position keeps the object still until first
        // dragged.
        targetPosition = transform.localPosition;
    }

    [HideInInspector]
	public bool dragging;
	public float easing = 0.1f;

    void OnMouseDown()
	{
        if(!string.IsNullOrEmpty(soundId))
            Sounds.instance.Play(soundId, 0.5f);

        screenPoint = Camera.main.WorldToScreenPoint (gameObject.transform.position);
		dragging = true;
	}

	void OnMouseUp()
	{
		dragging = false;
	}

    // Update is called once per frame
    void Update()
	{
		if (dragging)
		{
			// Using screenPoint.z keeps the pointer on the object's depth plane from the press.
			// offset is added in world space before converting to parent-local coordinates.
			targetPosition = gameObject.transform.parent.InverseTransformPoint (Camera.main.ScreenToWorldPoint(new Vector3 (Input.mousePosition.x, Input.mousePosition.y, screenPoint.z)) + offset);
            
            targetPosition.y = Mathf.Clamp (targetPosition.y, restrictionsMin.y, restrictionsMax.y);
            targetPosition.x = Mathf.Clamp (targetPosition.x, restrictionsMin.x, restrictionsMax.x);
            targetPosition.z = Mathf.Clamp (targetPosition.z, restrictionsMin.z, restrictionsMax.z);
		}

		// easing is SmoothDamp's smooth time in seconds; velocity carries over between frames.
		gameObject.transform.localPosition = Vector3.SmoothDamp(transform.localPosition, targetPosition, ref velocity, easing);
        DispatchEvent(ComponentEventType.Update);
    }

	/// <summary>
	/// Disabling drops an active drag so the object stops following the pointer.
	/// </summary>
	public override void OnEnabled (bool flag)
	{
		if (!flag)
			dragging = false;
	}
}
