/*
 * Scrolls a strip of chapters horizontally so one chapter at a time is centred, and keeps related
 * UI in step. SetChapter records the new chapter, updates the indicators, restarts the scroll
 * coroutine, refreshes the prev and next buttons and raises ChapterSelectEvent. While scrolling,
 * each frame reports reached chapters, moves the unlock buttons at the locked boundary and hides
 * chapters out of view. Positions depend on stickingDist, which Start divides by the camera's
 * rate.
 */
using UnityEngine;
using System.Collections;

public class ChapterSelector : MonoBehaviour 
{
	public AnimationCurve easeCurve;
	public Transform scrollable;
	public float stickingDist = 25;
	public float distanceBetweenChapters = 25;
	public float scrollSpeed = 1;
	[SerializeField]
	private bool chaptersCulling = true;
	[SerializeField]
	private float 	chaptersCullingThreshold = 10f;
	public Chapters chaptersScript { get; private set; }

	private int 	chapter;
	private IEnumerator transition;
	private ChapterIndicators chapterIndicators;
	private ChangeChapterButton prevButton;
	private ChangeChapterButton nextButton;
	private float	cameraRate;
	private bool 	isInTransition;
	private int 	prevSelectedChapter;
	
	public delegate void ChapterSelectDelegate(int chapterNumber);
	public event ChapterSelectDelegate ChapterSelectEvent;

	void Awake()
	{
		// Each clickable indicator gets a back-reference so it can call this selector.
		ChapterIndicatorClick[] chapterIndicatorClicks = GetComponentsInChildren<ChapterIndicatorClick>();
		foreach (var item in chapterIndicatorClicks) 
		{
			item.chapterSelector = this;
		}
		chaptersScript = GetComponent<Chapters>();
		chapterIndicators = GetComponentInChildren<ChapterIndicators>();
		ChangeChapterButton[] chapterButtons = GetComponentsInChildren<ChangeChapterButton>();
		// Expects exactly two change buttons and sorts them by type, whatever their child order.
		if(chapterButtons[0].buttonType == ChangeChapterButton.ChangeChapterButtonType.Prev)
		{
			prevButton = chapterButtons[0];
			nextButton = chapterButtons[1];
		}
		else
		{
			prevButton = chapterButtons[1];
			nextButton = chapterButtons[0];
		}
	}
	
	void Start () 
	{
		if(Camera.main != null)
		{
			CameraMan camMan = Camera.main.GetComponent<CameraMan>();
			if(camMan != null)
			{
				cameraRate = camMan.cameraRate;
				// Shrinks the strip and the snap distance by the same camera rate so spacing stays
				// consistent on screen.
				scrollable.localScale = scrollable.localScale/cameraRate;
				stickingDist /= cameraRate;
			}
		}
		// The saved chapter is shown without animation on first display.
		SetChapter(SaveManager.Instance.CurrentChapterNum);
	}

	void OnEnable () 
	{
		if(LevelLoader.Instance != null)
		{
			LevelLoader.Instance.MenuLoadedEvent += OnMenuLoaded;
		}
	}

	void OnDisable () 
	{
		if(LevelLoader.Instance != null)
		{
			LevelLoader.Instance.MenuLoadedEvent -= OnMenuLoaded;
		}
	}

	void OnMenuLoaded () 
	{
		
	}

	public void NextChapter ()
	{
		// Clamped to the chapter range, so on the last chapter Next does nothing.
		int targetChapter = Mathf.Clamp(chapter+1, 0, LevelLoader.Instance.TotalChaptersCount - 1);
		if(targetChapter != chapter )
			SetChapter(targetChapter, true);
	}

	public void PrevChapter ()
	{
		int targetChapter = Mathf.Clamp(chapter-1, 0, LevelLoader.Instance.TotalChaptersCount - 1);
		if(targetChapter != chapter )
			SetChapter(targetChapter, true);
	}

	public void SetChapter (int chapterNumber)
	{
		SetChapter (chapterNumber, false);
	}
	
	public void SetChapter (int chapterNumber, bool animated)
	{
		// The previous index is clamped into range before being used to notify the chapter being
		// left.
		if(chapter >= chaptersScript.chapters.Length)
			chapter = LevelLoader.Instance.TotalChaptersCount - 1;
		if(chapter < 0)
			chapter = 0;
		chaptersScript.chapters[chapter].OnDeselected(chapterNumber);
		chapter = chapterNumber;
		chapterIndicators.SetChapter(chapter, animated);
		if(transition != null)
			StopCoroutine(transition);
		transition = TransitionToChapter(animated);
		StartCoroutine(transition);
		// Runs after chapter is assigned, since the buttons read GetActiveChapter.
		prevButton.UpdateButtonState();
		nextButton.UpdateButtonState();
		if(ChapterSelectEvent != null)
			ChapterSelectEvent(chapterNumber);
		ChaptersCulling();
	}

	IEnumerator TransitionToChapter(bool animated)
	{
		isInTransition = true;
		Vector3 from = scrollable.localPosition;
		Vector3 to = scrollable.localPosition;
		// Chapter n sits at x of -stickingDist*n; with stickingDist 25, chapter 2 is at -50.
		to.x = -stickingDist*chapter;
		// Starting at 0.98 makes an unanimated change finish within one or two frames.
		float progress = animated ? 0 : 0.98f;
		float curved = 0;
		float prevX = scrollable.localPosition.x;
		while (progress < 1) 
		{
			progress += scrollSpeed*Time.smoothDeltaTime;
			curved = easeCurve.Evaluate(progress);
			scrollable.localPosition = Vector3.Lerp(from, to, curved);
			SendEventsToChapters(prevX-scrollable.localPosition.x);
			prevX = scrollable.localPosition.x;
			ChaptersCulling();
			yield return null;
		}
		isInTransition = false;
	}

	void SendEventsToChapters(float deltaX)
	{
		// Nearest chapter to the current offset: x of -48 with stickingDist 25 gives round(-1.92)
		// = -2, so chapter 2.
		int currChapter = -(int)Mathf.Round(scrollable.localPosition.x/stickingDist);
		if(currChapter == chapter || (currChapter == chapter && Mathf.Abs(scrollable.localPosition.x % stickingDist)<1))
		{
			if(prevSelectedChapter != currChapter)
			{
				chaptersScript.chapters[currChapter].OnSelected(prevSelectedChapter);
				prevSelectedChapter = currChapter;
			}
		}

		// How far the strip has passed the first locked chapter; with lockedChaptersFrom 3 and
		// stickingDist 25, x of -77 gives 2.
		float dist = -scrollable.localPosition.x - chaptersScript.lockedChaptersFrom*stickingDist;
		// Only within 4 units of that boundary are the unlock buttons detached, when past it, or
		// attached to the strip, when before it.
		if(Mathf.Abs(dist) < 4)
		{
			if(dist >0)
			{
				chaptersScript.ReleaseUnlockButtons();
			}
			else
			{
				chaptersScript.StickUnlockButtons();
			}
		}
	}
	
	public int GetActiveChapter()
	{
		return chapter;
	}


	void ChaptersCulling()
	{
		if(chaptersCulling)
		{
			for (int i = 0; i < chaptersScript.chapters.Length; i++) 
			{
				// A chapter stays active only while its on-screen offset from the strip position
				// is under stickingDist - 1.
				bool state = Mathf.Abs(scrollable.position.x + chaptersScript.chapters[i].transform.localPosition.x/cameraRate) < stickingDist - 1;
				chaptersScript.chapters[i].gameObject.SetActive(state);
			}
		}
	}
}
