/*
 * Slides its HUD between the zero position and hiddenPosition, starting hidden, and shows
 * tooltips, overlays and the collect-all banner. Each slide first cancels any tween still running
 * on the HUD, so the latest Show or Hide decides where it ends.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's HUD: slides in and out, shows overlays, tooltips and the glimpses collected.
/// </summary>
public class LevelUI : MonoBehaviour
{
    private const float speed = 0.4f;

    public static LevelUI instance;

    public RectTransform hud;
    public Vector3 hiddenPosition = new Vector3(0, -300f, 0);
    public GameObject[] overlays;
    public Text message;
    public CollectAllBox collectAllBox;
    public bool shown;
    public int memoriesCollected;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        collectAllBox.Init();
        // Hidden at once, so the HUD starts at hiddenPosition instead of sliding there.
        Hide(true);
    }

    public void Show(bool instant = false)
    {
        shown = true;
        Move(Vector3.zero, instant);
    }

    public void Hide(bool instant = false)
    {
        shown = false;
        Move(hiddenPosition, instant);
    }

    private void Move(Vector3 position, bool instant)
    {
        LeanTween.cancel(hud.gameObject);

        if (instant)
            hud.localPosition = position;
        else
            LeanTween.moveLocal(hud.gameObject, position, speed).setEaseOutCubic();
    }

    public void SetOverlay(int n)
    {
        // An n outside the array, such as -1, hides every overlay.
        for (int i = 0; i < overlays.Length; i++)
            overlays[i].SetActive(i == n);
    }

    public void Clear()
    {
        memoriesCollected = 0;
        HideMessage();
        collectAllBox.Hide(true);
    }

    public void DisplayMessage(string text)
    {
        message.text = text;
        message.gameObject.SetActive(true);

        // Restarts the timer, so a second message stays the full TOOLTIP_STAY from its own
        // display.
        CancelInvoke("HideMessage");
        Invoke("HideMessage", Config.TOOLTIP_STAY);
    }

    private void HideMessage()
    {
        message.gameObject.SetActive(false);
    }

    /// <summary>
    /// Counts the glimpse and slides the collect-all banner out and back.
    /// </summary>
    public void CollectMemory(string itemId, Vector2 fromPosition)
    {
        memoriesCollected++;

        // The banner is shown and then set to hide again after TOOLTIP_STAY.
        collectAllBox.Show();
        collectAllBox.Hide(false, Config.TOOLTIP_STAY);
    }
}
