/*
 * Runs one chapter scene: its levels, camera, player and ambient audio. Levels are numbered
 * globally three per chapter. Start calls InitChapter, which disables every level, subscribes to
 * system events and announces the chapter with ChapterInited. StartLevel then brings up one level
 * by its 1-based local index and resets the level UI and inventory. Menu events pause that level
 * and save the transition objects' states, and a BackToGame flash resumes both.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AI;
using UnityEngine.EventSystems;

public class Chapter : MonoBehaviour
{
	/// <summary>
	/// Set on init and again whenever the chapter is activated. It therefore points to the chapter
	/// last initialised or activated, which need not be the one being played.
	/// </summary>
	public static Chapter instance;

	public Level[] levels;	
	public GameObject content;
	
	public GameObject player;
	public GameCamera gameCamera;
	
	public int id;
	/// <summary>
	/// 1-based index into levels of the level being played. 0 means no level has started, and both
	/// pause methods return early on it.
	/// </summary>
	public int level = 0;
	public int levelOnFocus = 0;
	public bool active = false;

    public string[] ambientSounds;
    public float musicVolume = 0.4f;
    public float ambineceMusicVolume = 0.075f;
    public float ambineceEffectsVolume = 0.075f;

    public string ambienceMusic;

    [System.Serializable]
    public class ObjectState
    {
        public GameObject gameObject;
        public bool targetState;
        private bool state;
        private bool saved;

        public void SetData(GameObject obj, bool target)
        {
            gameObject = obj;
            targetState = target;
        }

        public void Save()
        {
            state = gameObject.activeSelf;
            gameObject.SetActive(targetState);
            saved = true;
        }

        public void Load()
        {
            // Load does nothing until Save has run once. The saved flag is never cleared
            // afterwards, so a later Load without a new Save restores the same stored state again.
            if (!saved)
                return;

            gameObject.SetActive(state);            
        }
    }

    public ObjectState[] tansitionObjects;

    /// <summary>
    /// Set by StartLevel, so it names the chapter whose level was last started even after instance
    /// moves to another chapter.
    /// </summary>
    public static Chapter playChapter;

    void Start()
    {
        InitChapter();
    }

    public virtual void InitChapter()
    {
        instance = this;

        for (int i = 0; i < levels.Length; i++)
			levels[i].Disable();

		gameCamera.Init(gameCamera.gameObject.GetComponent<Camera>());
		EventManager.OnSystemEvent += HandleSystemEvent;
		EventManager.FireSystemEvent(EventManager.SystemEventType.ChapterInited, this);
    }

    public virtual void ActivateChapter(bool flag = true)
	{
		if(flag)
            instance = this;

        content.SetActive(flag);
    }

    public void PauseChapter()
    {
        if (level == 0)
            return;

        if (levels != null && levels.Length > 0 && levels[level - 1] != null)
        {            
            levels[level - 1].Activate(false);
            levels[level - 1].Zoom(false);

            Sounds.instance.PlayAmbienceEffects(ambientSounds, ambineceEffectsVolume);
            Sounds.instance.PlayAmbienceMusic(ambienceMusic, ambineceMusicVolume);
        }
        
        // The active flag means Save runs only once per pause. A second pause in a row therefore
        // does not overwrite the stored states with the forced target states.
        if (active)
        {
            active = false;
            HandleObjectState(false);
        }
    }

    public void UnPauseChapter()
    {
        if (level == 0)
            return;

        if (levels != null && levels[level - 1] != null)
        {
            levels[level - 1].Activate(true);
            levels[level - 1].Zoom(true);
        }

        // Unlike the save side, Load runs on every unpause. The UI is scheduled to appear 0.2 s
        // later only when the chapter was not already active.
        if(!active)
        {
            Invoke("ShowUI", 0.2f);
            active = true;
        }

        HandleObjectState(true);
    }

    private void HandleObjectState(bool flag)
    {
        if (tansitionObjects == null)
            return;

        foreach(ObjectState state in tansitionObjects)
        {
            if (flag)
                state.Load();
            else
                state.Save();
        }
    }

    private void HandleSystemEvent(EventManager.SystemEventType type, object data)
	{
		switch(type)
		{
			case EventManager.SystemEventType.OpenLevelSelect:

                if(active)
				    PauseChapter();
				
				break;

			case EventManager.SystemEventType.OpenMainMenu:

                if (active)
				    PauseChapter();
				
				break;
				
			case EventManager.SystemEventType.FlashIn:
				
				// data is cast straight to Flash.FlashType, so every FlashIn event must carry a
				// value of that type.
				if((Flash.FlashType)data == Flash.FlashType.BackToGame)
				{
					UnPauseChapter();
				}
				
				break;
		}
	}

	/// <summary>
	/// Turns a global level id into a zero-based index within this chapter. Example: in chapter 2,
	/// levelId 5 gives (5 - 1) - (2 - 1) * 3 = 1, the second level.
	/// </summary>
	public virtual void FocusOnLevel(int levelId = -1)
	{
        levelOnFocus = GetLevelOrder(levelId - 1);
	}
	
	/// <summary>
	/// levelId here is the local 1-based index into levels, not the global id.
	/// </summary>
	public virtual void StartLevel(int levelId)
	{						
		level = levelId;
        levelOnFocus = levelId - 1;	
		
		levels[level - 1].Init();		
		active = true;

		playChapter = this;

        // Overlay 1 is used only for chapter 1, level 3; every other level gets 0.
        int overlayvalue = (id == 1 && level == 3) ? 1 : 0;
        LevelUI.instance.SetOverlay(overlayvalue);

        LevelUI.instance.Clear();
		Inventory.instance.Clear ();

        Gestures.Enable(true);

        // Invoke finds the method by name, so ShowUI must keep that name for this delayed call to
        // work.
        Invoke("ShowUI", 0.2f);
	}

   private void ShowUI()
    {
        LevelUI.instance.Show(true);

        // In chapter 5, level 2, the UI is shown and then hidden again straight away.
        if (id == 5 && level == 2)
        {
            LevelUI.instance.Hide(true);
        }
    }

	/// <summary>
	/// Clears all NavMesh data, then bakes each floor of the current level that has a
	/// NavMeshSurface. Renderers under the floor are switched on for the bake and off after it, so
	/// they end up disabled whatever their state was before.
	/// </summary>
	internal void BuildNavigation()
	{		
		NavMesh.RemoveAllNavMeshData();
	
		levels[level - 1].EnableFloor(true);		

		GameObject[] floorTable = levels[level - 1].floor;
		for(int i = 0; i < floorTable.Length; i++)
		{
			GameObject floor = floorTable[i];			

			NavMeshSurface navMeshSurface = floor.GetComponent<NavMeshSurface>();
			if(navMeshSurface != null)
			{
				MeshRenderer[] renderers = floor.GetComponentsInChildren<MeshRenderer>();
                foreach (Renderer r in renderers)
                    r.enabled = true;
				
				navMeshSurface.BuildNavMesh();
				
                foreach (Renderer r in renderers)
                    r.enabled = false;
			}
		}				
	}

	internal int GetLevelOrder(int levelId)
	{
		return levelId - (id-1) * 3;		
	}

	/// <summary>
	/// Takes a global 1-based id. In chapter 2, ids 4 to 6 map to levels[0] to levels[2]; any id
	/// outside this chapter's three returns null.
	/// </summary>
	public Transform GetLevelPosition(int levelId)
	{          
	    int localLevelId = levelId - (id-1) * 3;
	    
	    if (localLevelId < 4 && localLevelId > 0)
	    {
	        return levels[localLevelId - 1].levelLocation;
	    }
	    
	    return null;		
	}
    
    private BaseEventData floorData;

    public void FloorDown(BaseEventData data)
    {
        floorData = data;
    }

    public void FloorClicked(BaseEventData data)
	{
		if(levels == null || levels[level - 1] == null)
			return;

		// A press stored by FloorDown takes precedence over the click's own data and is then
		// cleared, so each press is forwarded at most once.
		levels[level - 1].FloorClicked(floorData == null ? data : floorData);
        floorData = null;
    }

    public void OnDestroy()
    {
        // Removes the handler from the static event, which would otherwise keep calling this
        // destroyed chapter.
        EventManager.OnSystemEvent -= HandleSystemEvent;
    }
}
