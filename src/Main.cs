using UnityEngine;

/// <summary>
/// The Main scene's entry point: sets up config, flash and chapters, loads the start level's
/// chapter and starts the level being played.
/// </summary>
public class Main : MonoBehaviour
{
    [System.Serializable]
    public class Settings
    {
        public Material fadeMaterial;
        public Material litMaterial;
        public Material defaultMaterial;
    }

    public static Main instance;

    public Settings settings = new Settings();
    public ChapterManager chapterManager;
    public Flash flash;
    public int startLevel = 1;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Config.Init();
        flash.Init();
        chapterManager.Init();
        EventManager.OnSystemEvent += HandleSystemEvent;

        chapterManager.LoadChapter(ChapterManager.GetChapterFromLevel(startLevel));
    }

    void OnDestroy()
    {
        EventManager.OnSystemEvent -= HandleSystemEvent;
    }

    /// <summary>
    /// Records the start level as the one played, without a flash, and starts it.
    /// </summary>
    internal void StartInitialLevel()
    {
        chapterManager.StartLevel(ChapterManager.GetChapterFromLevel(startLevel), startLevel, false);
        StartPlayLevel();
    }

    private void StartPlayLevel()
    {
        Chapter chapter = ChapterManager.chapters[chapterManager.playChapter - 1];
        chapter.StartLevel(chapter.GetLevelOrder(chapterManager.playLevel));
    }

    internal void DoTransferToLevelSelect(bool auto)
    {
        EventManager.FireSystemEvent(EventManager.SystemEventType.OpenLevelSelect);

        if (auto)
            Chapter.playChapter.FocusOnLevel(chapterManager.playLevel + 1);
    }

    /// <summary>
    /// A reloaded chapter of the level being played starts that level again.
    /// </summary>
    private void HandleSystemEvent(EventManager.SystemEventType type, object data)
    {
        Chapter chapter = data as Chapter;
        if (type == EventManager.SystemEventType.ChapterSwitched && chapter.id == chapterManager.playChapter && chapter.level == 0)
            StartPlayLevel();
    }
}
