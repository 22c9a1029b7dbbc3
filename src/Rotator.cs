/*
 * Rotates the object about axis as the pointer circles its screen position. Each frame, the change
 * in the pointer's angle around that centre moves targetAngle, optionally limited to one turning
 * direction and clamped to minAngle..maxAngle. currentAngle eases toward targetAngle and is
 * applied either as an incremental Rotate or rebuilt on the base pose startAngle. A release
 * without movement plays a LeanTween wobble out and back while doUpdate is off. With snap on,
 * release picks the nearest snapAngles entry.
 */
using UnityEngine;
using System;

public class Rotator : BaseComponent
{
    public RotatorDirection direction;
    public enum RotatorDirection
    {
        All = 0,
        Left,
        Right
    }

    [Space(10)]
    [Header("Rotator Settings")]
    [Space(10)]
    Vector3 screenPoint;
    bool dragging;
    public Vector3 axis;
    /// <summary>
    /// Base orientation with currentAngle removed, so the absolute mode can reapply any angle on
    /// top of it.
    /// </summary>
    Quaternion startAngle;
    float angle;
    float angleOffset;
    public float maxAngle = 10000;
    public float minAngle = -10000;
    public float targetAngle;
    public float easing = 10;
    public float currentAngle;
    public bool clamp = true;
    public bool snap;
    public float[] snapAngles;
    public int snapPosition;
    private bool moved;
    public bool isMoveSpaceLocal;
    public bool isReactSpaceLocal;
    [SerializeField]
    private Vector3 reactionStartRotation;
    public float reactionSize = -20;
    private float reactionSpeed = 0.2f;
    private float reactionThreshold = 1f;
    public string soundId = "whooshFast";

    // Use this for initialization
    internal override void Init()
    {
        angleOffset = 0;
        // value mirrors targetAngle in degrees, not a 0..1 progress.
        value = targetAngle;
        // The base pose as OnMouseDown takes it, so easing toward a target set before any press
        // turns from here.
        startAngle = Quaternion.Inverse(Quaternion.AngleAxis(currentAngle, axis)) * transform.localRotation;
    }

	void OnMouseDown ()
	{
        if (Level.instance.IsPointerOverUIObject())
            return;

        // Example: if the rotation equals AngleAxis(30) times the base and currentAngle is 30,
        // this recovers the base exactly.
        startAngle = Quaternion.Inverse(Quaternion.AngleAxis(currentAngle, axis)) * transform.localRotation;

		screenPoint = Camera.main.WorldToScreenPoint(transform.position);

		Vector3 pointerOffset = Input.mousePosition - screenPoint;

		// Screen-space angle in degrees of the pointer around the object's centre; Update compares
		// each frame against it.
		angle = Mathf.Atan2(pointerOffset.y, pointerOffset.x) * Mathf.Rad2Deg;
		dragging = true;
        moved = false;

        DispatchEvent(BaseComponent.ComponentEventType.Start);
    }

	void OnMouseUp()
	{
        if (!dragging)
            return;

		dragging = false;

        if (!string.IsNullOrEmpty(soundId))
            Sounds.instance.Play(soundId, 0.5f);

        if (!moved)
        {
            OnTap();
        }

        if (snap)
			Snap ();

        DispatchEvent(ComponentEventType.Stop);
    }

    public void OnTap()
    {
        // Clearing doUpdate blocks repeat taps and pauses the easing in Update until
        // ReactionComplete restores it, so the two do not fight over the rotation.
        if (!doUpdate)
            return;

        doUpdate = false;

        reactionStartRotation = transform.localRotation.eulerAngles;

        if (isReactSpaceLocal)
            LeanTween.rotateAroundLocal(gameObject, axis, reactionSize, reactionSpeed).setEase(LeanTweenType.easeOutCubic).setOnComplete(GoBack);
        else
            LeanTween.rotateAround(gameObject, axis, reactionSize, reactionSpeed).setEase(LeanTweenType.easeOutCubic).setOnComplete(GoBack);
    }

    void GoBack()
    {
        if (isReactSpaceLocal)
            LeanTween.rotateAroundLocal(gameObject, axis, -reactionSize, reactionSpeed).setEase(LeanTweenType.easeOutCubic).setOnComplete(ReactionComplete);
        else
            LeanTween.rotateAround(gameObject, axis, -reactionSize, reactionSpeed).setEase(LeanTweenType.easeOutCubic).setOnComplete(ReactionComplete);
    }

    void ReactionComplete()
    {
        doUpdate = true;
    }

    // Update is called once per frame
    void Update ()
	{
		if(dragging)
		{
			float initialAngle = angle;

			Vector3 pointerOffset = Input.mousePosition - screenPoint;

			angle = Mathf.Atan2(pointerOffset.y, pointerOffset.x) * Mathf.Rad2Deg;
            // DeltaAngle wraps to -180..180. Example: the pointer going from 179 to -179 gives -2,
            // so targetAngle rises by 2 instead of jumping 358.
            float deltaAngle = Mathf.DeltaAngle(angle, initialAngle);

            // Left zeroes deltas that would lower targetAngle, so it can only grow; Right allows
            // only decreases.
            if ((direction == RotatorDirection.Left) && (deltaAngle > 0))
                deltaAngle = 0;
            if ((direction == RotatorDirection.Right) && (deltaAngle < 0))
                deltaAngle = 0;

            targetAngle -= deltaAngle;

            // Movement is judged per frame, so a drag slower than 1 degree per frame still counts
            // as a tap on release.
            if (Mathf.Abs(deltaAngle) > reactionThreshold)
                moved = true;

            if (clamp)
                targetAngle = Mathf.Clamp(targetAngle, minAngle, maxAngle);

            value = targetAngle;
		}

        if (doUpdate && currentAngle != targetAngle)
		{
            float pastAngle = currentAngle;
			// Each frame closes 1/easing of the gap. Example: from 0 toward 90 with easing 10
			// gives 9, then 17.1, and it lands exactly on the target once within 0.1.
			currentAngle += (targetAngle - currentAngle) / easing;
            currentAngle = (Math.Abs(targetAngle - currentAngle) < 0.1f) ? targetAngle : currentAngle;

            // Local-move mode applies only the frame's delta via Rotate in self space, leaving
            // other rotation intact; otherwise the rotation is rebuilt absolutely from startAngle.
            if (isMoveSpaceLocal)
            {
                var delta = currentAngle - pastAngle;
                transform.Rotate(axis, delta);
            }
            else
                transform.localRotation = Quaternion.AngleAxis(currentAngle + angleOffset, axis) * startAngle;

            DispatchEvent(BaseComponent.ComponentEventType.Update);
        }
	}

	public override void OnEnabled (bool flag)
	{
        base.OnEnabled(flag);

		if (!flag)
			dragging = false;
	}

	/// <summary>
	/// Wraps into [0,360). Example: -30 becomes 330 and 725 becomes 5.
	/// </summary>
	private float ResetAngle(float angleReset)
	{
		while (angleReset >= 360)
		{
			angleReset -= 360;
		}
		while (angleReset < 0)
		{
			angleReset += 360;
		}

		return angleReset;
	}

	private void Snap ()
	{
        // currentAngle and targetAngle are normalized together, so the absolute rotation looks the
        // same and easing does not unwind full turns.
        currentAngle = ResetAngle(currentAngle);
        
        targetAngle = currentAngle;

        float targetSnap = targetAngle;
        // 5000 exceeds any gap within 0..360, so the first nearest entry wins on ties. Example:
        // 100 with snaps 0, 90, 180 picks 90 and snapPosition 1. With no snaps the angle stays and
        // IndexOf gives -1.
        float offset = 5000;
        foreach (var snapAngle in snapAngles)
        {
            if (Math.Abs(snapAngle - targetAngle) < offset)
            {
                offset = Math.Abs(snapAngle - targetAngle);
                targetSnap = snapAngle;
            }
        }

        targetAngle = targetSnap;

        snapPosition = Array.IndexOf(snapAngles, targetSnap);
    }
}
