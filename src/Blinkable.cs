using UnityEngine;

public class Blinkable : MonoBehaviour
{
    [HideInInspector]
    public int blinkMax;
    [HideInInspector]
    public float blinkLength;

    private int blinkTimes = 0;
    private bool loop = false;

    public string soundId = string.Empty;
    
    /// <summary>
    /// Toggles the object's active state every length seconds after delay. The toggle count is
    /// reset on each call, and a blink still pending from an earlier call is dropped.
    /// </summary>
    public void Activate(float delay, bool loopForever = false, float length = 0.3f, int repeat = 6)
    {        
        CancelInvoke("BlinkObject");
        blinkTimes = 0;
        blinkMax = repeat;
        blinkLength = length;
        loop = loopForever;
        Invoke("BlinkObject", delay);
    }    
    
    private void BlinkObject()
    {
        // Each call flips the state, so an object starting active vanishes on the first blink.
        // Blinking stops on whichever state the count reaches.
        gameObject.SetActive(!gameObject.activeSelf);
        if (gameObject.activeSelf && !string.IsNullOrEmpty(soundId))
        {
            Sounds.instance.Play(soundId, 0.4f);
        }

        blinkTimes++;
        // Runs repeat + 1 toggles, e.g. repeat 6 gives 7 toggles, which leaves the state opposite
        // to the start.
        if(loop || blinkTimes <= blinkMax)
            Invoke("BlinkObject", blinkLength);        
    }

    public void Stop()
    {
        CancelInvoke("BlinkObject");
    }
}
