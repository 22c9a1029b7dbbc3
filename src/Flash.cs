/*
 * Draws a full-screen texture whose alpha fades in and out, and reports each stage through
 * EventManager. StartFlash cancels any running fade and fades in, jumping to full cover if a flash
 * is already showing. When the fade-in completes, FlashIn is fired with the flash type. Listeners
 * then call FlashOut, and when that fade completes, active is cleared and FlashOut is fired. OnGUI
 * draws only while active.
 */
using UnityEngine;

public class Flash : MonoBehaviour
{
	public enum FlashType
	{
		LoadChapter,
		StartLevel,
		BackToGame,
		Reload,		
		VideoAd,
        GameToLevelSelect,
        Intro
	}
	
	public static Flash instance;
	private FlashType flashType;
	private bool active;
	
	private float flashInSpeed = 0.2f;
	private float flashOutSpeed = 1f;
	private int drawDepth = -1000;
	private bool loading = false;
	
	public Texture2D fadeOutTexture;
	
	private bool inited;
	
	private float speedAddition = 0;
	
	private float flashValue;
	
	public void Init()
	{
		instance = this;	
		inited = true;
	}
	
	public void StartFlash(FlashType type, float addition = 0)
	{
		// A flash still on screen jumps straight to full cover instead of restarting its fade from
		// zero.
		bool alreadyActive = active;
		active = true;
		// Stops the fade of an earlier flash, so it neither clears this one nor fires its events.
		LeanTween.cancel(gameObject);
		// addition lengthens both fades. Example: 0.5 gives 0.2 + 0.5 = 0.7 s in and 1 + 0.5 = 1.5
		// s out.
		speedAddition = addition;
		flashType = type;		
		FlashIn(alreadyActive);
		
		EventManager.FireSystemEvent(EventManager.SystemEventType.StartFlash, flashType);
	}
	
	private void FlashIn(bool instant = false)
	{
		print("flash in");
		if(instant)
		{
			flashValue = 1;
			FlashInComplete();			
		}
		else
		{		
			LeanTween.value(gameObject, 0f, 1f, flashInSpeed + speedAddition).setOnUpdate(UpdateValue).setOnComplete(FlashInComplete).setEase(LeanTweenType.easeOutCubic);
		}
	}
	
	private void FlashInComplete()
	{
		EventManager.FireSystemEvent(EventManager.SystemEventType.FlashIn, flashType);
	}
	
	public void FlashOut(float delay = 0.2f)
	{
		LeanTween.value(gameObject, 1f, 0f, flashOutSpeed + speedAddition).setOnUpdate(UpdateValue).setDelay(delay).setOnComplete(FlashOutComplete).setEase(LeanTweenType.easeOutCubic);
	}
	
	private void FlashOutComplete()
	{
		active = false;
		EventManager.FireSystemEvent(EventManager.SystemEventType.FlashOut, flashType);	
	}
	
	private void UpdateValue(float value)
	{
		flashValue = value;
	}

	private void OnGUI()
	{
		if(!active)
			return;
		
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, flashValue);			
			
		GUI.depth = drawDepth;
		GUI.DrawTexture( new Rect(0, 0, Screen.width, Screen.height ), fadeOutTexture );
	}
}
