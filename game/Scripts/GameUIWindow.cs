/*
 * Base behaviour for full-screen UI windows. ShowWindow starts the Do coroutine by name, and Do
 * calls Begin. Begin moves the window on screen and makes it GameUI's current window; for pausing
 * windows it also saves Time.timeScale and sets it to 0. Finish moves the window off screen, stops
 * its coroutines, undoes the pause, tells GameUI and runs onComplete. A static counter shared by
 * all windows lets a window tell whether another window has taken over since it paused.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameUIWindow : MonoBehaviour
{
	protected	System.Action	onComplete;
	public		float		zVal;
	private		bool		didBackupTimescale;
	private		int			didBackupTimeWindowCounter;
	protected	float		timescale_old = 1f;

	protected	static	int	currentWindowCounter = 0;

	public virtual bool pauseGame
	{
		get { return true; }
	}

	public virtual bool deactivateOtherWindows
	{
		get { return true; }
	}

	protected virtual void Awake()
	{
		// When zVal is left at 0, the window keeps the depth it already has in the scene.
		if( zVal == 0f ){
			zVal = transform.localPosition.z;
		}
	}

	protected virtual void Begin()
	{
		gameObject.transform.localPosition = new Vector3( 0f, 0f, zVal );
		GameUIWindow previousWindow = GameUI.instance.currentWindow;
		GameUI.instance.currentWindow = this;
		// The counter moves only when a different window becomes current, so showing the same
		// window again keeps its own pause valid.
		if( previousWindow != GameUI.instance.currentWindow ){
			currentWindowCounter++;
		}
		if( pauseGame ){
			BackupTimeScale();
		}
		else{
			didBackupTimescale = false;
		}
	}

	public virtual void Finish()
	{
		gameObject.transform.localPosition = new Vector3( 2500f, 0f, zVal );
		StopAllCoroutines();
		RestoreTimeScale();
		if( GameUI.instance.currentWindow == this ){
			GameUI.instance.OnWindowFinished(this);
		}
		if( onComplete != null ){
			onComplete();
		}
	}

	protected void BackupTimeScale()
	{
		didBackupTimescale			= true;
		didBackupTimeWindowCounter	= currentWindowCounter;
		timescale_old				= Time.timeScale;
		Time.timeScale				= 0f;
	}

	protected void RestoreTimeScale()
	{
		if( !didBackupTimescale )
			return;
		// Example: if window A paused at counter 3 and window B has since become current (counter
		// 4), A leaves the time scale to B.
		if( didBackupTimeWindowCounter != currentWindowCounter )
			return;
		if( !deactivateOtherWindows && GameUI.instance.currentWindow.pauseGame )
			return;

		// The flag is cleared only here, so an early return above leaves it set for a later call.
		Time.timeScale		= 1f;
		didBackupTimescale	= false;
	}

	protected virtual IEnumerator Do()
	{
		Begin();
		yield break;
	}

	public virtual void ShowWindow()
	{
		// Starting by name runs the most derived Do override, and Finish's StopAllCoroutines can
		// end it part way.
		StartCoroutine("Do");
	}
}
