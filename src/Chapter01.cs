/*
 * Chapter one variant: starting level 2 or 3 first puts every earlier level into its complete
 * state. The other overrides only call the base versions.
 */
using UnityEngine;

public class Chapter01 : Chapter
{
    public GameObject lighthouseFront;

    public override void InitChapter()
    {
        base.InitChapter();
    }

    public override void FocusOnLevel(int levelId = -1)
    {
        base.FocusOnLevel(levelId);
    }

    public override void StartLevel(int levelId)
    {
        base.StartLevel(levelId);
    
        // Levels are 1-based here, so starting level 3 completes levels[0] and levels[1].
        switch(levelId)
        {
            case 2:
                levels[0].SetCompleteState();
                break;

            case 3:
                levels[0].SetCompleteState();
                levels[1].SetCompleteState();
                break;
        }        
    }
}
