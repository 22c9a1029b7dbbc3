/*
 * Starts this chapter's levels. Starting level 2 marks the first level complete, and starting
 * level 3 turns the world over and then builds navigation. RotateChapter animates the world's turn
 * in two chained steps.
 */
using UnityEngine;

public class Chapter03 : Chapter {
    public GameObject world;

    int side;

    public override void InitChapter() {
        base.InitChapter();
    }

    public override void StartLevel(int levelId) {
        level = levelId;
        if(levelId == 2) {
            levels[0].SetCompleteState();
        }

        // Started first, so the level is active when its floors feed the navigation build.
        base.StartLevel(levelId);

        if (level == 3) {
            // Sets 180 degrees about X and 90 about Y at once, with no animation.
            world.transform.rotation = Quaternion.Euler(new Vector3(180f, 90f));
            BuildNavigation();
        }
    }


    public override void FocusOnLevel(int levelId = -1) {
        base.FocusOnLevel(levelId);
    }

    void RotateChapter() {
        LeanTween.rotateAround(world, Vector3.right, 180f, 0.8f).setOnComplete(DoRotate2).setEase(LeanTweenType.easeInOutBack);
    }
    void DoRotate2() {
        LeanTween.rotateAround(world, Vector3.up, 90f, 0.8f).setEase(LeanTweenType.easeOutBack);
    }
}
