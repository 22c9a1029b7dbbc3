using UnityEngine;

/// <summary>
/// A view that can be solved. Completion is reported to the level through the puzzle event.
/// </summary>
public class Puzzle : View
{
    public bool isComplete;
    public bool canSkip = true;

    internal virtual void OnUpdate(IPuzzlePart puzzlePart = null)
    {
    }

    public virtual void SkipPuzzle()
    {
    }

    internal void OnComplete()
    {
        isComplete = true;
        EventManager.FirePuzzleEvent(EventManager.PuzzleEventType.Complete, this);
    }
}
