/*
 * Holds three static events, for system, inventory and puzzle messages, each with a Fire method
 * that passes its arguments to every subscriber. A static event keeps each handler's object
 * reachable until the handler is removed, which is why Level and Main unsubscribe in OnDestroy.
 */
using System;

/// <summary>
/// Static game-wide events: system (chapters, flashes, menus), inventory and puzzle events.
/// </summary>
public class EventManager
{
    public enum SystemEventType
    {
        ChapterLoaded,
        ChapterInited,
        ChapterSwitched,
        StartFlash,
        FlashIn,
        FlashOut,
        OpenLevelSelect,
        OpenMainMenu,
        BackToGame
    }

    public enum InventoryEventType
    {
        CollectItem,
        Combine
    }

    public enum PuzzleEventType
    {
        Complete
    }

    public static event Action<SystemEventType, object> OnSystemEvent;
    public static event Action<InventoryEventType, InventoryItem> OnInventoryEvent;
    public static event Action<PuzzleEventType, Puzzle, object> OnPuzzleEvent;

    public static void FireSystemEvent(SystemEventType type, object data = null)
    {
        // With no subscribers the event is null and firing does nothing.
        if (OnSystemEvent != null)
            OnSystemEvent(type, data);
    }

    public static void FireInventoryEvent(InventoryEventType type, InventoryItem item)
    {
        if (OnInventoryEvent != null)
            OnInventoryEvent(type, item);
    }

    public static void FirePuzzleEvent(PuzzleEventType type, Puzzle puzzle, object data = null)
    {
        if (OnPuzzleEvent != null)
            OnPuzzleEvent(type, puzzle, data);
    }
}
