/*
 * Loads chapter scenes additively and switches which chapter is active, driven by system events
 * from Flash. LoadChapter starts an async scene load. When the new chapter reports ChapterInited,
 * it is registered and either switched to directly or behind a LoadChapter flash. Once a flash has
 * fully covered the screen, FlashInComplete switches chapters and unloads the other scenes,
 * reloads the current scene, or hands over to level select. Chapter ids are 1-based throughout and
 * index the static chapters and scenes arrays at id - 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChapterManager : MonoBehaviour
{
	public enum FlashType
	{
		LoadChapter,
		StartLevel,
		BackToGame,
		Reload,
		GameToLevelSelect
	}

	public static ChapterManager instance = null;
	/// <summary>
	/// Sets the size of the chapters and scenes arrays in Init. A chapter id above this would index
	/// out of range.
	/// </summary>
	public int numChapters = 5;
	/// <summary>
	/// -1 means no level is being played.
	/// </summary>
	public int playChapter = -1;
	public int playLevel = -1;
	public int currentChapter = -1;
	public int oldChapter = -1;
	
	private FlashType flashType;

	private bool fadeDirection = true;
	private float fadeInSpeed = 0.2f;
	private float fadeOutSpeed = 1f;
	private int drawDepth = -1000;
	public Texture2D fadeOutTexture;

	public static Chapter[] chapters;
	public static Scene[] scenes;

	private bool loading = false;
	private bool fading = false;

	/// <summary>
	/// False until the first ChapterInited. That first chapter is switched to without a flash, and
	/// then the initial level is started.
	/// </summary>
	private bool initialChpaterLoaded = false;

	public static bool inited = false;
	
	//loadMode 0 = unload old one 
	//loadMode 1 = stack two levels on top of each other
	private LoadSceneMode loadMode;

	private float loadingFade;

    public Flash flash;

    private bool autoScroll;

	/// <summary>
	/// Must run before any chapter scene finishes loading. ChapterLoaded and HandleSystemEvent
	/// return early until inited is set, and the arrays they write to are created here.
	/// </summary>
	public void Init()
	{
		instance = this;
		
		chapters = new Chapter[numChapters];
		scenes = new Scene[numChapters];
		
		SceneManager.sceneLoaded += ChapterLoaded;	
		EventManager.OnSystemEvent += HandleSystemEvent;
		inited = true;
	}

	public void UnloadChapters(bool skipPlayChapter = true)
	{
		if(currentChapter == -1)
			return;
		
		DeactivateAll(true);
		
		for(int i = 0; i < SceneManager.sceneCount; i++)
		{
			Scene scene = SceneManager.GetSceneAt(i);
			// Kept loaded: Main, the current chapter and, when skipPlayChapter is set, the chapter
			// being played. Example: with current chapter 2 and play chapter 1, only scenes other
			// than Main, 1 and 2 are unloaded.
			if(scene.name == "Main" || scene == scenes[currentChapter - 1] || (playChapter != -1 && scene == scenes[playChapter - 1] && skipPlayChapter))
				continue;
			
			SceneManager.UnloadSceneAsync(scene);
		}
	}

	public static void UnloadTestScenes()
	{
		for(int i = 0; i < SceneManager.sceneCount; i++)
		{
			Scene scene = SceneManager.GetSceneAt(i);
			if(scene.name == "Main")
				continue;

			SceneManager.UnloadSceneAsync(scene);
		}
	}

	private void DeactivateAll(bool skipCurrentChapter = true)
	{
		for(int i = 0; i < chapters.Length; i++)
		{		
			if(skipCurrentChapter && currentChapter - 1 == i)
				continue;
				
			ActivateChapter(i + 1, false);
		}
	}

    internal void GameToLevelSelect(bool auto = false)
    {
        // autoScroll is held until the flash is fully in, when FlashInComplete passes it on to
        // level select.
        autoScroll = auto;
        flash.StartFlash(Flash.FlashType.GameToLevelSelect, 0f);
    }

    

    private void ActivateChapter(int chapterId, bool flag = true)
	{
		// Skips -1 (no chapter) and any chapter that has not yet registered through ChapterInited.
		if(chapterId == -1)
			return;
			
		if(chapters == null || chapters[chapterId - 1] == null)
			return;
		
		chapters[chapterId - 1].ActivateChapter(flag);
	}
	
	internal bool StartLevel(int chapter, int level, bool showFlash = true)
	{
		// With show fixed at true, the flash requested is Reload and the return value is true. The
		// chapter and level are stored before the flash starts.
		bool show = true;
		
		playChapter = chapter;
		playLevel = level;
		if(showFlash)
			flash.StartFlash (show ? Flash.FlashType.Reload : Flash.FlashType.StartLevel);

		return show;
	}

	public void LoadChapter(int chapterId, bool instant = false)
	{
		// Ignored while a load is pending; loading is cleared when a chapter reports
		// ChapterInited.
		if(loading)
			return;

		oldChapter = currentChapter;
		currentChapter = chapterId;

		// Switching to the play chapter from a different one starts a LoadChapter flash instead of
		// loading a scene.
		if(playChapter != -1 && playChapter == chapterId && oldChapter != currentChapter)
		{
			flash.StartFlash(Flash.FlashType.LoadChapter);
			return;
		}

		loadMode = LoadSceneMode.Additive;
		loading = true;		

		// chapterId is used as the scene build index, so chapter scenes must sit at build indices
		// 1 to numChapters.
		SceneManager.LoadSceneAsync(currentChapter, loadMode);
	}
	
	/// <summary>
	/// sceneLoaded fires for every scene load, so this files each loaded scene under
	/// currentChapter, the chapter LoadChapter last asked for.
	/// </summary>
	private void ChapterLoaded(Scene scene, LoadSceneMode loadMode)
	{
		if(!inited)
			return;
			
		EventManager.FireSystemEvent(EventManager.SystemEventType.ChapterLoaded, currentChapter);			
		scenes[currentChapter - 1] = scene;	
	}

    private void SwitchActiveChapters()
    {
        ActivateChapter(oldChapter, false);
        ActivateChapter(currentChapter, true);

        // If SetActiveScene throws, for example for a scene not yet stored, the exception is
        // discarded and ChapterSwitched is not fired.
        try
        {
            SceneManager.SetActiveScene(scenes[currentChapter - 1]);
            EventManager.FireSystemEvent(EventManager.SystemEventType.ChapterSwitched, chapters[currentChapter - 1]);
        }
        catch (System.Exception)
        { }
    }

    private void FlashInComplete(Flash.FlashType type)
    {
        if (type == Flash.FlashType.Intro)
            return;

        // Reload unloads the current chapter's scene and loads it again. There is no FlashOut on
        // this path, so the screen stays covered while the scene reloads.
        if (type == Flash.FlashType.Reload)
        {
            SceneManager.UnloadSceneAsync(scenes[currentChapter - 1]);
            LoadChapter(currentChapter);
        }
        else
        {
            if(type == Flash.FlashType.GameToLevelSelect)
            {
                Main.instance.DoTransferToLevelSelect(autoScroll);
            }
            else
            {
                SwitchActiveChapters();
                UnloadChapters();
            }
            
            flash.FlashOut();
        }        
    }

    private void FlashOutComplete(Flash.FlashType type)
    {
        if (type == Flash.FlashType.Intro)
            return;

        // After any fade-out other than the intro, the unload pass runs again.
        UnloadChapters();
    }
       
    private void HandleSystemEvent(EventManager.SystemEventType type, object data)
	{
		if(!inited)
			return;
		
		if(type == EventManager.SystemEventType.ChapterInited)
		{
			loading = false;
			
			Chapter chapter = data as Chapter;
			// The chapter is filed under its own id, so a chapter's id must match its 1-based
			// slot.
			chapters[chapter.id - 1] = chapter;
			
			if(flashType != FlashType.Reload) 
			{
                // After the first chapter, each switch is made behind a LoadChapter flash.
                if (initialChpaterLoaded)
                {
                    flash.StartFlash(Flash.FlashType.LoadChapter);
                }
                else
                {
                    SwitchActiveChapters();
                }
			}
			else
			{
                SwitchActiveChapters();

                flash.FlashOut();
			}		
			
			if(!initialChpaterLoaded)
			{
				Main.instance.StartInitialLevel();
			}	
	
			initialChpaterLoaded = true;

		}
		else if(type == EventManager.SystemEventType.BackToGame)
		{
			// BackToGame makes the chapter being played the current one again.
			if(playChapter != -1)		
				currentChapter = playChapter;
		}
		else if(type == EventManager.SystemEventType.OpenMainMenu)
		{
			if(playChapter == -1)
				return;
			
			// Leaving a level for the main menu clears playChapter and reloads the current chapter
			// under a Reload flash.
			playChapter = -1;
			flash.StartFlash(Flash.FlashType.Reload);			
		}
		else if(type == EventManager.SystemEventType.FlashIn)
		{
            FlashInComplete((Flash.FlashType) data);
		}
        else if (type == EventManager.SystemEventType.FlashOut)
        {            
            FlashOutComplete((Flash.FlashType)data);
        }
    }

	/// <summary>
	/// Three levels per chapter: level 4 gives ceil(4 / 3) = 2, level 3 gives 1, and level 0 gives
	/// 0.
	/// </summary>
	public static int GetChapterFromLevel(int level = 1)
	{
		return (int) System.Math.Ceiling(level / 3.0);
	}
}
