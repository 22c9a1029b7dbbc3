/*
 * Slides a masked text box open or shut by tweening the mask's width between 0 and 500 at a fixed
 * height of 115, either instantly or after a delay. Init closes it and loads its localised text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectAllBox : MonoBehaviour
{
    private const float speed = 0.4f;
    public int value = 0;
    public RectTransform mask;
    public bool shown = false;
    public Text textbox;

    public void Init()
    {
        if(mask != null)
            Hide(true);

        textbox.text = Language.GetText("collectAllGlimpses");
    }

    public void Hide(bool instant = false, float delay = 0)
    {
        if (mask == null)
            return;

        shown = false;

        Vector2 end = new Vector2(0, 115f);

        if(instant)
        {
            mask.sizeDelta = end;            
        }
        else
        {
            LeanTween.size(mask, end, speed).setEaseInCubic().setDelay(delay);
        }        
    }

    public void SetValue(int n = 0)
    {
    }

    public void Show(bool instant = false, float delay = 0)
    {        
        if (mask == null)
            return;

        // Show snaps the box closed first, so every animated show grows from zero width, even when
        // the box is already open.
        Hide(true);

        shown = true;        
        Vector2 end = new Vector2(500f, 115f);

        if (instant)
        {
            mask.sizeDelta = end;
        }
        else
        {
            LeanTween.size(mask, end, speed).setEaseOutCubic().setDelay(delay);
        }
    }
}
