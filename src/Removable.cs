/*
 * Animates its GameObject with LeanTween: Remove always lifts it to topPosition, optionally
 * spinning, then drops it to bottomPosition, while Move lifts and spins only as the move and
 * rotate flags allow.
 */
using UnityEngine;

public class Removable : MonoBehaviour
{
    public LeanTweenType rotateEasing;
    public Vector3 topPosition;
    public Vector3 bottomPosition;
    public Vector3 rotationAxis;
    public float rotationAmount;
    public float effectTime;
    public bool rotate;
    public bool move;

    public void Remove()
    {
        if(rotate)
            LeanTween.rotateAroundLocal(gameObject, rotationAxis, rotationAmount, effectTime*2).setEaseLinear();
        LeanTween.moveLocal(gameObject, topPosition, effectTime).setEaseOutCirc();
        // Fires just before the lift ends, so the drop starts as the rise finishes; the spin,
        // lasting twice effectTime, covers both.
        Invoke("DropItemDown", effectTime - 0.01f);
    }

    void DropItemDown()
    {
        LeanTween.moveLocal(gameObject, bottomPosition, effectTime+0.1f).setEaseInOutCubic();
    }

    public void Move()
    {
        if(rotate)
            LeanTween.rotateAroundLocal(gameObject, rotationAxis, rotationAmount, effectTime * 2).setEase(rotateEasing);
        if(move)
            LeanTween.moveLocal(gameObject, topPosition, effectTime).setEaseOutCubic();
       
    }
}
