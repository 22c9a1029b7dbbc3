/*
 * One clickable light of the machine sequence puzzle. A click on an unlit light, not over UI, is
 * passed to the owning puzzle. Toggle swaps the lit and unlit objects and clicks when the light
 * turns on.
 */
using UnityEngine;

public class MachineLight : MonoBehaviour, IPuzzlePart {
    [HideInInspector]
    public bool active;

    internal Puzzle main;

    public GameObject lit;
    public GameObject unlit;

    internal int position = 0;

    private void OnMouseDown() {
        if (active) { return;}
        if (Level.instance.IsPointerOverUIObject()) { return; }
        main.OnUpdate(this);
    }

    /// <summary>
    /// Turns the light on after delay seconds and back off one second later.
    /// </summary>
    public void Blink(float delay = 0.5f) {
        Invoke("Toggle", delay);
        Invoke("Toggle", delay + 1f);
    }

    public void Toggle() {
        active = !active;

        if (active) {
            Sounds.instance.Play("ElectricClick",0.5f, true);

        }

        lit.SetActive(active);
        unlit.SetActive(!active);
    }
}
