/*
 * Slides the object in its parent's local space along the segment from startPosition to
 * endPosition. While dragging, the pointer's point at the object's depth is projected onto that
 * line and clamped to its ends. That point becomes progress 0..1 and value in minValue..maxValue,
 * dispatched each frame as Update. The transform eases toward targetPosition with SmoothDamp, and
 * currentProgress tracks where it actually is. A release that barely moved plays a LeanTween nudge
 * and return; a real drag with snap on moves progress to the nearest snapPositions entry. doUpdate
 * gates Update during the nudge, while smoothing is zeroed and kept in tapSmoothing.
 */
using UnityEngine;
using System;

public class Slider : BaseComponent
{

    internal Vector3 offset;
	internal Vector3 screenPoint;
    [Space(10)]
    [Header("Slider Settings")]
    [Space(10)]
	public Vector3 targetPosition;
	public Vector3 startPosition;
	public Vector3 endPosition;
	public Vector3 direction;
    public bool snap;
    public bool splitSnap;
    [HideInInspector]
    public bool reactToTap;
    public float[] snapPositions;
	internal float distance;
	internal bool dragging;
	internal Vector3 velocity = Vector3.zero;
	float progressTreshold = 0.01f;
	bool moved;
	float startProgress;
	public float reactionSize = 0.009f;
	float reactionSpeed = 0.2f;
    public int splitParts = 2;

    public float smoothing = 0.1f;
    public string soundId = "Woosh";
    private float tapSmoothing;
    public Vector3 tapStartPosition;
    public Vector3 tapEndPosition;
    [HideInInspector]
    public int snapPositon;

    // Use this for initialization
    internal override void Init ()
	{
        targetPosition = transform.localPosition;

        // direction and distance are fixed here, so later changes to the end points need Init to
        // run again.
        direction = endPosition - startPosition;
		distance = direction.magnitude;
        
		if (splitSnap)
        {
            // Evenly spaced stops. Example: splitParts 3 gives step 0.5 and stops 0, 0.5 and 1.
            snapPositions = new float[splitParts];
            float step = 1f / (splitParts - 1);
            for (int i = 0; i < snapPositions.Length; i++)
                snapPositions[i] = step * i;
        }

        UpdateProgress();
    }

    void OnMouseDown()
	{
        if (Level.instance.IsPointerOverUIObject())
            return;

        dragging = true;
		moved = false;
		// Baseline for the 0.01 movement threshold checked in Update.
		startProgress = progress;

        // A press during the nudge cancels its tweens, so ReactionComplete never runs; this
        // restores updating and the saved smoothing itself.
        doUpdate = true;

        if (smoothing == 0)
            smoothing = tapSmoothing;

        LeanTween.cancel(gameObject);

		screenPoint = Camera.main.WorldToScreenPoint(gameObject.transform.position);
		// Keeps the grab point under the pointer so the object does not jump to it.
		offset = gameObject.transform.localPosition - gameObject.transform.parent.InverseTransformPoint (Camera.main.ScreenToWorldPoint(new Vector3 (Input.mousePosition.x, Input.mousePosition.y, screenPoint.z)));

        DispatchEvent(ComponentEventType.Start);
	}

	/// <summary>
	/// Jumps straight to the target and clears the SmoothDamp velocity so no leftover motion
	/// continues.
	/// </summary>
	public override void Finish()
	{
        try
        {
            transform.localPosition = targetPosition;
            velocity = Vector3.zero;
        }
        catch (Exception) { }

    }

    void OnMouseUp()
	{
        if (!dragging)
            return;

        dragging = false;

        if (!isEnabled)
			return;

		if (!moved)
        {
            OnTap();
        }

        if (!string.IsNullOrEmpty(soundId))
            Sounds.instance.Play(soundId, 0.6f);

        if (moved && snap)
			DoSnap ();

        moved = false;

        DispatchEvent(ComponentEventType.Stop);
    }

	public override void OnEnabled (bool flag)
	{
        base.OnEnabled(flag);

        if (!flag)
			dragging = false;
	}

	public void DoSnap()
	{
        if (snapPositions == null || snapPositions.Length == 0)
			return;
		
		// 2 exceeds any gap between values in 0..1, so some stop is always chosen.
		float minDelta = 2f;

		for (var i = 0; i < snapPositions.Length; i++)
		{
			// Example: progress 0.62 with stops 0, 0.5 and 1 picks index 1 and progress 0.5.
			float dif = Mathf.Abs (snapPositions [i] - progress);
			if (dif < minDelta)
			{
				minDelta = dif;
				snapPositon = i;
			}
		}
		
		progress = snapPositions [snapPositon];
		// Only the target changes; Update eases the object into place.
		SetPositionFromProgress ();
		DispatchEvent (ComponentEventType.Snap);
    }

    public void OnTap()
    {
        if (!doUpdate)
            return;

        doUpdate = false;

        tapSmoothing = smoothing;
        smoothing = 0;
        tapStartPosition = transform.localPosition;
        // The nudge heads toward the middle. Example: progress 0.8 with reactionSize 0.009 aims at
        // 0.791.
        var goToProgress = progress > 0.5f ? progress - reactionSize : progress + reactionSize;
        tapEndPosition = Vector3.Lerp(startPosition, endPosition, goToProgress);

        LeanTween.moveLocal(gameObject, tapEndPosition, reactionSpeed).setEase(LeanTweenType.easeOutCubic).setOnUpdate(UpdateTapReaction).setOnComplete(GoBack);
    }

    private void UpdateTapReaction(float ratio)
    {
        smoothing = 0;
        // Recomputing progress on every tween step keeps value and Update events following the
        // moving object.
        UpdateProgress();
    }

    private void UpdateProgress()
    {
        // Distance from startPosition over the segment length; the sign of the direction is not
        // used.
        progress = (gameObject.transform.localPosition - startPosition).magnitude / direction.magnitude;
        currentProgress = (gameObject.transform.localPosition - startPosition).magnitude / direction.magnitude;

        UpdateValue();
    }

    void GoBack()
    {
        LeanTween.moveLocal(gameObject, tapStartPosition, reactionSpeed).setEase(LeanTweenType.easeInCubic).setOnUpdate(UpdateTapReaction).setOnComplete(ReactionComplete);
    }

    void ReactionComplete()
    {
        doUpdate = true;
        smoothing = tapSmoothing;
    }

    internal void SetPositionFromProgress(bool instant = false)
	{
		targetPosition = startPosition + ((endPosition - startPosition) * progress);

        if (instant)
        {
			gameObject.transform.localPosition = targetPosition;
        }
	}

	void Update()
	{
        if (!doUpdate)
            return;

        if (dragging)
		{
			Vector3 currentScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
			targetPosition = gameObject.transform.parent.InverseTransformPoint(Camera.main.ScreenToWorldPoint(currentScreenPoint)) + offset;

			// Projection keeps only the movement along the segment.
			targetPosition = Vector3.Project(targetPosition - startPosition, endPosition - startPosition) + startPosition;

			var distanceToStart = (targetPosition - startPosition).magnitude;
			var distanceToEnd = (targetPosition - endPosition).magnitude;
			progress = distanceToStart / distance;
            
            // Example: length 1, point 0.3 before the start gives distances 0.3 and 1.3, so it
            // clamps to progress 0. The else branch clamps points past the end to 1 the same way.
            if (distanceToEnd > distance && distanceToStart < distanceToEnd)
			{
				progress = 0;
				targetPosition = startPosition;
			}

			else if (progress > 1 && distanceToEnd < distanceToStart)
			{
				progress = 1;
				targetPosition = endPosition;
			}

			// The baseline advances each time, so moved means a change of more than 0.01 since the
			// last one.
			if (Mathf.Abs (progress - startProgress) > progressTreshold)
			{
				startProgress = progress;
				moved = true;
			}

			UpdateValue (true);
		}

        // Runs on every frame that doUpdate allows, so snaps and Finish targets are reached even
        // without dragging.
        gameObject.transform.localPosition = Vector3.SmoothDamp(transform.localPosition, targetPosition, ref velocity, smoothing);
        var currentPosition = (gameObject.transform.localPosition - startPosition).magnitude;
        currentProgress = currentPosition / distance;
    }

    /// <summary>
    /// Moves to the start instantly without dispatching. Passing false leaves dragging on.
    /// </summary>
    public void ResetPosition(bool stopDragging = true)
	{
        dragging = !stopDragging;
		transform.localPosition = targetPosition = startPosition;
		progress = 0;
		value = 0;
	}

    private void UpdateValue(bool dispatch = true)
    {
        // Example: min 0, max 100 and progress 0.25 give 25.
        value = minValue + ((maxValue - minValue) * progress);
        value = Mathf.Clamp(value, minValue, maxValue);
        if (dispatch)
            DispatchEvent(BaseComponent.ComponentEventType.Update);
    }
}
