/*
 * A level starts running once Init makes it Level.instance: it takes the chapter's player and
 * camera, listens for inventory and puzzle events and points the camera at the player. Views open
 * by index with a one-step back history, and Update ends a timed view or shows the outro for a
 * final one. Tapping the exit runs Interact, PreExit and then EndLevel, which hides the HUD and
 * player and shows the outro. LevelComplete then records the event and returns to level select.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;

/// <summary>
/// One level of a chapter: its views, interactables, floors, hints, exit and outro.
/// </summary>
public class Level : MonoBehaviour, IComponentEventReceiver
{
    public static Level instance;

    public View[] views;
    public Interactable[] interactables;
    public GameObject[] floor;
    public Transform levelLocation;
    public GameObject outro;
    /// <summary>
    /// The level's number, 1 to 15, used in the analytics event names.
    /// </summary>
    public int id;

    [HideInInspector]
    public GameObject player;
    [HideInInspector]
    public GameCamera gameCamera;
    [HideInInspector]
    public NavMeshAgent playerAgent;
    [HideInInspector]
    public Hint hint;
    [HideInInspector]
    public bool isExitClicked;

    private bool active = true;
    private View openView;
    private View previousView;
    private float viewOpenTime;

    public virtual void Init()
    {
        gameObject.SetActive(true);
        instance = this;
        active = true;

        // Each view's id becomes its index, so OpenView(view.id) and GoBack can find it again.
        for (int i = 0; i < views.Length; i++)
        {
            if (views[i] != null)
                views[i].id = i;
        }

        EventManager.OnInventoryEvent += HandleInventoryEvent;
        EventManager.OnPuzzleEvent += HandlePuzzleEvent;

        // Searches inactive parents too. A level that is not under a Chapter gets a null chapter
        // here and fails on the next line.
        Chapter chapter = GetComponentInParent<Chapter>(true);
        player = chapter.player;
        gameCamera = chapter.gameCamera;
        playerAgent = player.GetComponent<NavMeshAgent>();

        Zoom(true);

        // The event name combines LEVEL_START with the level id, so each level has its own start
        // event.
        AnalyticsManager.TrackCustomEvent(AnalyticsManager.LEVEL_START + id);
    }

    void OnDestroy()
    {
        EventManager.OnInventoryEvent -= HandleInventoryEvent;
        EventManager.OnPuzzleEvent -= HandlePuzzleEvent;
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// An inactive level takes no input: it reports the pointer as over UI.
    /// </summary>
    public void Activate(bool flag)
    {
        active = flag;
    }

    public bool IsPointerOverUIObject()
    {
        // Also true while the level is inactive, which is how Activate(false) blocks floor clicks
        // and interactables.
        return !active || BaseComponent.IsPointerOverUIObject();
    }

    public void Zoom(bool flag)
    {
        gameCamera.target = flag ? player.transform : levelLocation;
    }

    /// <summary>
    /// Shown as finished: no input, and each of its puzzles complete.
    /// </summary>
    public virtual void SetCompleteState()
    {
        gameObject.SetActive(true);
        Activate(false);

        // Includes inactive puzzles, so views that are closed count as solved too.
        foreach (Puzzle puzzle in GetComponentsInChildren<Puzzle>(true))
            puzzle.isComplete = true;
    }

    public void EnableFloor(bool flag)
    {
        foreach (GameObject f in floor)
            f.SetActive(flag);
    }

    public void FloorClicked(BaseEventData data)
    {
        if (IsPointerOverUIObject())
            return;

        PointerEventData pointerData = (PointerEventData)data;
        player.GetComponent<PlayerMovement>().MoveTo(pointerData.pointerCurrentRaycast.worldPosition);
    }

    public virtual void ReceiveComponentEvent(BaseComponent component, BaseComponent.ComponentEventType evt, object value)
    {
    }

    internal virtual void HandleInventoryEvent(EventManager.InventoryEventType type, InventoryItem item)
    {
    }

    internal virtual void HandlePuzzleEvent(EventManager.PuzzleEventType type, Puzzle puzzle, object data)
    {
        if (type == EventManager.PuzzleEventType.Complete)
            EnableHint(puzzle, false);
    }

    /// <summary>
    /// Closes the open view and opens viewId; keepPrevious lets GoBack return to the closed one.
    /// </summary>
    public void OpenView(int viewId, bool keepPrevious = true)
    {
        // viewId is an index into views, and an id outside the array throws.
        View view = views[viewId];
        if (view == openView)
            return;

        if (openView != null)
            openView.Close();

        // History is one step deep. Opening 2 and then 3 leaves 2 as previous, and GoBack reopens
        // 2 with keepPrevious false, so a second GoBack zooms back to the player.
        previousView = keepPrevious ? openView : null;
        openView = view;
        viewOpenTime = Time.time;

        view.Open();
        gameCamera.target = view.transform;
    }

    public void GoBack()
    {
        if (openView == null)
            return;

        openView.Close();
        openView = null;

        View back = previousView;
        previousView = null;

        if (back != null)
            OpenView(back.id, false);
        else
            Zoom(true);
    }

    public void ShowCutScene(int viewId, float delay)
    {
        StartCoroutine(OpenViewAfter(viewId, delay));
    }

    private IEnumerator OpenViewAfter(int viewId, float delay)
    {
        yield return new WaitForSeconds(delay);
        OpenView(viewId);
    }

    /// <summary>
    /// A timed view goes back once open for its duration; a final one shows the outro instead.
    /// </summary>
    void Update()
    {
        // Example: a view with duration 3 opened at time 10 ends on the first frame at time 13 or
        // later. A duration of 0 or less never ends here.
        if (openView == null || openView.duration <= 0 || Time.time - viewOpenTime < openView.duration)
            return;

        if (openView.isFinal)
        {
            outro.SetActive(true);
            // The final view is not closed, so it stays on screen under the outro.
            openView = null;
        }
        else
            GoBack();
    }

    public void EnableInteractable(int interactableId, bool flag)
    {
        if (interactableId < interactables.Length && interactables[interactableId] != null)
            interactables[interactableId].Enable(flag);
    }

    public void SetWalkableAreas(int mask)
    {
        playerAgent.areaMask = mask;
    }

    internal void Interact(Interactable interactable)
    {
        // Any reactionId other than "exit" must be a view index written as a number, or int.Parse
        // throws.
        if (interactable.reactionId != "exit")
        {
            OpenView(int.Parse(interactable.reactionId));
            return;
        }

        // The exit acts only once while isExitClicked is set.
        if (isExitClicked)
            return;

        isExitClicked = true;
        PreExit();
    }

    public void EnableHint(BaseComponent component, bool flag = true)
    {
        component.hintEnabled = flag;

        // Turning a piece's hint off also drops the hint on show if it points at that piece.
        if (!flag && hint != null && hint.component == component)
            DeactivateHint();
    }

    /// <summary>
    /// Called for every discrete event of a piece.
    /// </summary>
    public void HintEvent(BaseComponent component)
    {
        // Pieces marked disableHintOnTap lose their hint after their first event.
        if (component.disableHintOnTap)
            component.hintEnabled = false;

        if (hint != null && hint.component == component)
            DeactivateHint();
    }

    /// <summary>
    /// The hint button: points at the first piece of the level whose hint is on.
    /// </summary>
    public void ShowHint()
    {
        // Walks children in hierarchy order, inactive ones included, and stops at the first match.
        // If none matches, the current hint is left as it was.
        foreach (BaseComponent component in GetComponentsInChildren<BaseComponent>(true))
        {
            if (component.hasHint && component.hintEnabled && component.isEnabled)
            {
                hint = new Hint(component);
                return;
            }
        }
    }

    public void DeactivateHint()
    {
        hint = null;
    }

    /// <summary>
    /// Subclasses can override this to run their own exit steps first, while the base ends the
    /// level at once.
    /// </summary>
    internal virtual void PreExit()
    {
        EndLevel();
    }

    internal void EndLevel()
    {
        LevelUI.instance.Hide(false);
        HidePlayer();

        // When a final view is open, the outro is left to Update, which shows it once that view's
        // time is up.
        if (openView == null || !openView.isFinal)
            outro.SetActive(true);
    }

    internal virtual void HidePlayer()
    {
        player.SetActive(false);
    }

    internal virtual void OutroHideClicked()
    {
        outro.SetActive(false);
    }

    internal void LevelComplete()
    {
        AnalyticsManager.TrackCustomEvent(AnalyticsManager.LEVEL_COMPLETE + id);
        ChapterManager.instance.GameToLevelSelect(true);
    }
}
