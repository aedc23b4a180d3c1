/*
 * Holds the chapters, decides which are locked behind a paywall and runs the unlock sequence. It
 * reloads every chapter's levels whenever local save data is written. With the paywall on,
 * chapters from lockedChaptersFrom onward stay locked until an unlock type is set.
 * UnlockAllChapters records the unlock type, fades the locked materials away, then opens every
 * chapter and fades lighting and colour back in. The unlock buttons move between the scrolling
 * strip and the world as the selector crosses the locked boundary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Chapters : MonoBehaviour {

	[SerializeField]
	private GameObject unlockButtons;
	/// <summary>
	/// Index of the first chapter that can be locked; chapters below it are always open.
	/// </summary>
	public int lockedChaptersFrom = 3;
	public Chapter[] chapters { get; private set; }
	public ChapterSelector chapterSelector;
	[SerializeField]
	private bool paywall;

	void Awake ()
	{
		chapters = GetComponentsInChildren<Chapter>();
		chapterSelector = GetComponent<ChapterSelector>();
	}

	void OnEnable() 
	{
		PlayGamesScript.Instance.DataSavedLocalEvent += OnDataSavedLocal;
	}

	void OnDataSavedLocal ()
	{
		UpdateChapters();
	}
	
	void OnDisable() 
	{
		PlayGamesScript.Instance.DataSavedLocalEvent -= OnDataSavedLocal;
	}

	void Start () 
	{
		if(ReleaseManager.instance.store == AppStore.MiMarket)
		{
			// On this store, unlocking is set to the advert type and the lock index is moved past
			// the last chapter, so none is locked.
			SaveManager.Instance.unlockType = UnlockType.Advertises;
			lockedChaptersFrom = LevelLoader.Instance.TotalChaptersCount;
		}

		if(paywall)
			UpdateChaptersState();
	}

	public void UpdateChapters()
	{
		for (int i = 0; i < chapters.Length; i++)
		{
			chapters[i].UpdateLevels();
		}
		if(paywall)
			UpdateChaptersState();
	}

	public void UpdateUnlockButtonsPosition()
	{
		if(SaveManager.Instance != null && SaveManager.Instance.unlockType == UnlockType.None)
		{
			// With lockedChaptersFrom 3 and spacing 25, the buttons are placed 75 units along the
			// strip, at the first locked chapter.
			unlockButtons.transform.localPosition = new Vector3 (lockedChaptersFrom * chapterSelector.distanceBetweenChapters, 0,0);
			unlockButtons.SetActive(true);
		}
	}

	public void UpdateChaptersState()
	{
		UpdateUnlockButtonsPosition();
		for (int i = 0; i < chapters.Length; i++)
		{
			// A chapter is locked only when it is past the lock index and no unlock type has been
			// recorded.
			if(i >= lockedChaptersFrom && SaveManager.Instance.unlockType == UnlockType.None)
				chapters[i].SetState(ChapterState.Locked, false);
			else
				chapters[i].SetState(ChapterState.Open, false);
		}
	}

	public void UnlockAllChapters(UnlockType unlockType)
	{
		StartCoroutine(UnlockTransaction(unlockType));
		
	}

	IEnumerator UnlockTransaction(UnlockType unlockType)
	{
		// Recorded first, so any UpdateChaptersState run during the fade already treats all
		// chapters as open.
		SaveManager.Instance.unlockType = unlockType;
		float progress = 0;
		float initValue = 16;
		float value = initValue;
		while(progress < 2)
		{
			progress += Time.deltaTime;
			// Over 2 seconds the y of "_TransparencyY" on both locked materials falls from 16 to
			// 0.
			value = Mathf.Lerp(initValue, 0, progress/2);
			Style.Instance.style.chaptersMatTopLocked.SetVector("_TransparencyY", new Vector4(-5.5f,value,0,0));
			Style.Instance.style.chaptersMatBottomLocked.SetVector("_TransparencyY", new Vector4(-5.5f,value,0,0));
			yield return null;
		}
		Light light = (Light)GameObject.FindObjectOfType(typeof(Light));
		light.shadowStrength = 0f;
		var initColor = Style.Instance.style.chaptersMatTop.GetColor("_ColorBottom");
		var to = initColor.a;
		initColor.a = 0;
		Style.Instance.style.chaptersMatTop.SetColor("_ColorBottom", initColor);
		for (int i = 0; i < chapters.Length; i++)
		{
			// Only the chapter on screen opens with the show animation; the rest switch at once.
			chapters[i].SetState(ChapterState.Open, chapterSelector.GetActiveChapter() == i);
		}
		progress = 0;
		// Over the next second shadows grow from 0 to 0.25 and the top material's bottom colour
		// alpha returns to its starting value.
		while(progress < 1)
		{
			progress += Time.deltaTime;
			light.shadowStrength = Mathf.Lerp(0f, 0.25f, progress);
			initColor.a = Mathf.Lerp(0, to, progress);
			Style.Instance.style.chaptersMatTop.SetColor("_ColorBottom", initColor);
			yield return null;
		}
	}

	public void StickUnlockButtons()
	{
		if(unlockButtons && unlockButtons.transform.parent == null)
		{
			// Parented to the strip so the buttons scroll with the chapters, placed at the first
			// locked chapter.
			unlockButtons.transform.parent = chapterSelector.scrollable;
			unlockButtons.transform.localPosition = new Vector3(lockedChaptersFrom*chapterSelector.distanceBetweenChapters,0,0);	
		}
	}

	public void ReleaseUnlockButtons()
	{
		if(unlockButtons && unlockButtons.transform.parent != null)
		{
			unlockButtons.transform.parent = null;
			// Once detached, the buttons take this object's x and keep their y.
			unlockButtons.transform.position = new Vector3(this.transform.position.x, unlockButtons.transform.localPosition.y, unlockButtons.transform.position.z);	
		}
	}
}
