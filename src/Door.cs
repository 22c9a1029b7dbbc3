using UnityEngine;

/// <summary>
/// Drag start and stop are reported, but Update never changes the angle, so progress stays as set.
/// </summary>
public class Door : BaseComponent
{
    [Space(10)]
    [Header("Door Settings")]
    [Space(10)]
    Vector3 screenPoint;
    public GameObject startPoint;
    public GameObject endPoint;
    public float startAngle;
    public float endAngle;
    private float currentAngle;

    Vector3 startPosition;
    Vector3 endPosition;
    Vector3 direction;
    float distance;
    internal bool dragging;
    public float smoothing = 0.1f;

    // Use this for initialization
    internal override void Init()
    {
    }

    void OnMouseDown()
    {
        dragging = true;
        screenPoint = Camera.main.WorldToScreenPoint(gameObject.transform.position);

        startPosition = Camera.main.WorldToScreenPoint(startPoint.transform.position);
        endPosition = Camera.main.WorldToScreenPoint(endPoint.transform.position);
        direction = endPosition - startPosition;
        distance = direction.magnitude;

        startPosition = Input.mousePosition;
        // The end point is offset by direction scaled by its own length, so it lies distance
        // squared away in screen units.
        endPosition = startPosition + (direction * distance);

        print(startPosition + ", " + endPosition);
        DispatchEvent(BaseComponent.ComponentEventType.Start);
    }


    void OnMouseUp()
    {
        dragging = false;

        if (!isEnabled)
            return;

        DispatchEvent(BaseComponent.ComponentEventType.Stop);
    }

    // Update is called once per frame
    void Update()
    {
        if (!doUpdate)
            return;
    }

    private void UpdateProgress()
    {
        // Maps the angle into 0..1; for example start 0, end 90 and current 45 give 0.5. Equal
        // angles divide by zero.
        progress = (currentAngle - startAngle) / (endAngle - startAngle);
        currentProgress = progress;

        UpdateValue();
    }

    private void UpdateValue(bool dispatch = true)
    {
        value = minValue + ((maxValue - minValue) * progress);
        // Clamped because progress is not limited to 0..1.
        value = Mathf.Clamp(value, minValue, maxValue);
        if (dispatch)
            DispatchEvent(BaseComponent.ComponentEventType.Update);
    }
}
