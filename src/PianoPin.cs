/*
 * Flips toggled on each click that is not over UI, swaps the pin's material and reports to main,
 * which PianoLockView.Init assigns.
 */
using UnityEngine;

public class PianoPin : MonoBehaviour, IPuzzlePart {
    internal Puzzle main;

    public bool toggled;

    public Material on;
    public Material off;

    private Renderer pinRenderer;

    void Start() {
        // The renderer is cached here, so UpdateMaterial needs Start to have run.
        pinRenderer = GetComponent<Renderer>();
    }

    private void OnMouseDown() {
        if (Level.instance.IsPointerOverUIObject()) { return; }

        Sounds.instance.Play("ClickDistinct", 0.7f, true);
        Toggle();
        UpdateMaterial();
    }

    public void UpdateMaterial() {
        pinRenderer.material = toggled ? on : off;
        main.OnUpdate(null);
    }

    void Toggle() {
        toggled = !toggled;
    }
}
