/*
 * Sets the app's target frame rate. It is 60 at start and on Action, and a timer then drops it to
 * 30 after three seconds without another Action. PermanentAction keeps 60 by cancelling that
 * timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class PowerManager : SingletonPattern<PowerManager> 
{
  

	private IEnumerator delayBeforeIdle;

	void Start () 
	{
		SetFPS(60);
		if (SceneController.Instance != null) SceneController.Instance.AfterSceneLoad += AfterSceneLoad;
	}

	private void AfterSceneLoad(string sceneName) 
	{
		Action ();
	}



	public void OnGameEnd()
	{
		PermanentAction ();
	}

	

	public void Action()
	{
		SetFPS(60);

		if (delayBeforeIdle != null) 
		{
			StopCoroutine (delayBeforeIdle);
		}

		delayBeforeIdle = DelayBeforeSetToIdle ();

		StartCoroutine (delayBeforeIdle);
	}

	public void PermanentAction()
	{
		SetFPS(60);

		if (delayBeforeIdle != null) 
		{
			StopCoroutine (delayBeforeIdle);
		}
	}

	public void Idle()
	{
		SetFPS(30);
	}

	public void DeepIdle()
	{
		SetFPS(15);
	}

	/// <summary>
	/// The three seconds are counted down by frame time, and a new Action restarts the countdown
	/// from the beginning.
	/// </summary>
	private IEnumerator DelayBeforeSetToIdle()
	{
		float delay = 3f;
		while (delay > 0) {
			delay = delay - Time.deltaTime;
			yield return null;
		}
		Idle ();
	}

	private void SetFPS(int fpsTarget)
	//метод установки ФПСа
	{
		//ПЕРЕД ИСПОЛЬЗОВАНИЕМ НА ТЕЛЕФОНЕ
		//ПРОВЕРЬ ЧТО В НАСТРОЙКАХ VSYNC = 0 !!! 
		Application.targetFrameRate = fpsTarget;
	}
}
