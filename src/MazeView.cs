/*
 * Moves a ball through a maze. Each MazeControl sets dragging while it is pressed. Every frame
 * while the view is open and unsolved, MazeView casts four rays from the ball to find the nearest
 * walls. It moves a target along the first held control's axis, clamps it between those walls and
 * eases the ball toward it. Reaching a small exit box completes the puzzle.
 */
using UnityEngine;

public class MazeControl : MonoBehaviour {
    public bool dragging;

    private void OnMouseDown() {
        if (Level.instance.IsPointerOverUIObject()) { return;}

        Sounds.instance.Play("ClickDistinct", 0.5f, true);

        dragging = true;
    }

    private void OnMouseUp() {
        dragging = false;
    }
}

public class MazeView : Puzzle {
    static float EXIT_THRESHHOLD = 0.03f;
    public GameObject ball;
    public float playerSpeed = 0.25f;

    public MazeControl[] controls;

    public float limitOffset = 0.014f;

    Vector3 velocity;
    Vector3 targetPosition;

    private RaycastHit hitUp;
    private RaycastHit hitDown;
    private RaycastHit hitLeft;
    private RaycastHit hitRight;

    bool doUpdate;
    bool inited;

    Vector3 exitPosition = new Vector3(0f, -0.7f, -0.47f);

    internal override void Init() {
        base.Init();
        // The target starts at the ball's current place; until this runs, Update does not move the
        // ball.
        targetPosition = ball.transform.localPosition;
        inited = true;
    }

    void Update() {
        if (!doUpdate) { return; }
        if(isComplete) { return;  }
        RayCast();

        GetMovement();

        // Wall hits are converted into the parent's local space and pulled in by limitOffset, so
        // the target stops 0.014 short of each wall.
        targetPosition.z = Mathf.Clamp(targetPosition.z, ball.transform.parent.InverseTransformPoint(hitDown.point).z + limitOffset, ball.transform.parent.InverseTransformPoint(hitUp.point).z - limitOffset);
        targetPosition.y = Mathf.Clamp(targetPosition.y, ball.transform.parent.InverseTransformPoint(hitRight.point).y + limitOffset, ball.transform.parent.InverseTransformPoint(hitLeft.point).y - limitOffset);

        // The exit box spans y from -0.73 to -0.65 and z from -0.52 to -0.45; exitPosition, at y
        // -0.7 and z -0.47, lies inside it.
        if(targetPosition.y <= -0.65 && targetPosition.y >= -0.73 && targetPosition.z <= -0.45 && targetPosition.z >= -0.52) {
            OnComplete();
        }

        if(!inited) { return; }

        ball.transform.localPosition = Vector3.SmoothDamp(ball.transform.localPosition, targetPosition, ref velocity, 0.1f);
    }

    void GetMovement() {
        // Only the first held control in array order counts; at speed 0.25 and 60 frames per
        // second the target moves about 0.0042 a frame.
        if (controls[0].dragging) {
            targetPosition.y -= playerSpeed * Time.deltaTime;
        } else if (controls[1].dragging) {
            targetPosition.y += playerSpeed * Time.deltaTime;
        } else if (controls[2].dragging) {
            targetPosition.z += playerSpeed * Time.deltaTime;
        } else if (controls[3].dragging) {
            targetPosition.z -= playerSpeed * Time.deltaTime;
        }     
    }

    void RayCast() {
        // The rays follow the ball's own axes, so the walls found turn with the ball's transform.
        Physics.Raycast(ball.transform.position, ball.transform.TransformDirection(Vector3.left), out hitUp, Mathf.Infinity);
        Physics.Raycast(ball.transform.position, ball.transform.TransformDirection(Vector3.right), out hitDown, Mathf.Infinity);
        Physics.Raycast(ball.transform.position, ball.transform.TransformDirection(Vector3.up), out hitLeft, Mathf.Infinity);
        Physics.Raycast(ball.transform.position, ball.transform.TransformDirection(Vector3.down), out hitRight, Mathf.Infinity);
    }

    internal override void Open() {
        base.Open();
        doUpdate = true;
    }

    internal override void Close() {
        base.Close();
        doUpdate = false;
    }

    public override void SkipPuzzle() {
        base.SkipPuzzle();
        OnComplete();
        ball.transform.localPosition = exitPosition;
    }
}
