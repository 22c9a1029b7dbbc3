using UnityEngine;

/// <summary>
/// Turns about its hinge, the local Y axis, between startAngle and endAngle as the pointer is
/// dragged along the screen line from startPoint to endPoint, and reports progress 0..1 as value.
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
    float velocity;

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
        // The drag line runs from the press point, as long on screen as from startPoint to endPoint.
        endPosition = startPosition + direction;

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
        if (!doUpdate || !dragging)
            return;

        // The pointer's share of the screen line sets the angle; Lerp holds it within the two.
        Vector2 line = endPosition - startPosition;
        currentAngle = Mathf.Lerp(startAngle, endAngle, Vector2.Dot(Input.mousePosition - startPosition, line) / line.sqrMagnitude);

        Vector3 angles = transform.localEulerAngles;
        angles.y = Mathf.SmoothDamp(angles.y, angles.y + Mathf.DeltaAngle(angles.y, currentAngle), ref velocity, smoothing);
        transform.localEulerAngles = angles;

        UpdateProgress();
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
