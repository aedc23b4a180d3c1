/*
 * Persistent singleton that moves the game between the menu and the level scene and finds the
 * current level's assets. StartLevel records the chapter and level, lets the camera prepare, then
 * after a delay asks SceneController to fade to LevelScene. When SceneController reports
 * LevelScene loading in progress, the environment prefab for that same chapter and level is loaded
 * from Resources. After any load, the camera is told first and then MenuLoadedEvent or
 * LevelSceneLoadedEvent fires. BackToMenu runs the reverse path. The chapter number lives in
 * SaveManager and the level number here, and together they build every resource path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using VoxelBusters.DesignPatterns;
using Firebase.Analytics;

public class LevelLoader : MonoBehaviour 
{
	public static LevelLoader Instance;
	public CameraMan cameraMan { get; private set; }

	public ChaptersScriptableObject chaptersScriptableObj;

	public int TotalChaptersCount { get { return chaptersScriptableObj.Chapters.Count; } }

	[Serializable]
	public class Chapter
	{
		public List<LevelScriptableObject> Levels; 
	}

	[SerializeField]
	private float delayBeforeLoad = 0f;

	public delegate void MenuLoadedDelegate();
	public event MenuLoadedDelegate MenuLoadedEvent;

	public delegate void LevelSceneLoadedDelegate();
	public event LevelSceneLoadedDelegate LevelSceneLoadedEvent;

	public GameObject environment { get; private set; }

	public int LevelNumber {
		get;
		private set;
	}

	public bool IsLastLevelAtChapter
	{
		get
		{
			// True when LevelNumber is the chapter's last zero-based index; for example,
			// levelsCount 12 gives true only at level 11.
			return LevelNumber == (chaptersScriptableObj.Chapters[SaveManager.Instance.CurrentChapterNum].levelsCount - 1);
		}
	}

    public int CurrentLevelsCount
    {
        get
        {
            return chaptersScriptableObj.Chapters[SaveManager.Instance.CurrentChapterNum].levelsCount;
        }
    }

	public int ChaptersCount {
		get
        {
            return chaptersScriptableObj.Chapters.Count;
        }
	}

	void Awake()
	{
		if (Instance == null) {
			Instance = this;
		} else if (Instance != this) {
			Destroy (gameObject);
		}
		DontDestroyOnLoad (this);
	}

	/// <summary>
	/// The scene-event subscriptions are made only when no GameManager instance exists yet at
	/// Start; if one does, this loader never hears scene events.
	/// </summary>
	void Start()
	{
		if (GameManager.Instance != null)
		{
			return;
		}
		cameraMan = SceneController.Instance.cameraMan;

		if (SceneController.Instance != null) {
			SceneController.Instance.AfterSceneLoad+= AfterSceneLoad;
		}

		if (SceneController.Instance != null) {
			SceneController.Instance.SceneLoadingInProgressEvent += OnSceneLoadingInProgress;
		}
	}

	void Update()
	{
		// Escape also arrives from the Android back button: in LevelScene it continues through
		// GameManager, in Menu it quits the app, and other scenes ignore it.
		if (Input.GetKeyUp (KeyCode.Escape)) {
			if (SceneManager.GetActiveScene ().name.Equals ("LevelScene")) {
				GameManager.Instance.OnClickContinue ();
            } else if (SceneManager.GetActiveScene ().name.Equals ("Menu")) {
				try {
					Application.Quit();
				} catch (Exception e) {
					Debug.LogError("Crashed on back button press");
					Debug.LogException (e);
				}
			}
		}
	}

	void OnDisable()
	{
		if (SceneController.Instance != null) {
			SceneController.Instance.AfterSceneLoad-= AfterSceneLoad;
		}

		if (SceneController.Instance != null) {
			SceneController.Instance.SceneLoadingInProgressEvent -= OnSceneLoadingInProgress;
		}
	}

	public bool IsTheFinalOfAChapter {
		get {
			int chapterNum = SaveManager.Instance.CurrentChapterNum;
			return LevelNumber == (chaptersScriptableObj.Chapters [chapterNum].levelsCount - 1);
		}
	}

	public Vector3 FinalLevelCameraMoveTo {
		get {
			return chaptersScriptableObj.Chapters [SaveManager.Instance.CurrentChapterNum].finalLevelCameraPos;
		}
	}

	#region LOAD_CONTENT
	/// <summary>
	/// This is loaded anew on every read; for example, chapter 1, level 3 reads the Resources asset
	/// "Level_1_3", and a missing asset gives null.
	/// </summary>
	public LevelScriptableObject Level {
		get {
			return Resources.Load<LevelScriptableObject>("Level_" + SaveManager.Instance.CurrentChapterNum + "_" + LevelNumber);
		}
	}

	public void LoadEnvironment()
	{
		StartCoroutine(LoadEnvironmentFromPrefab());
	}

	/// <summary>
	/// environment ends up holding the prefab asset itself, not a scene instance, and keeps its
	/// previous value until the request finishes.
	/// </summary>
	public IEnumerator LoadEnvironmentFromPrefab()
	{
		ResourceRequest request =  Resources.LoadAsync("Levels_environments/level_" + SaveManager.Instance.CurrentChapterNum + "_" + LevelNumber, typeof(GameObject));
		while (request.isDone == false) { 
			yield return null; 
		}
		environment= request.asset as GameObject;
	}
	#endregion

	#region LOAD_SCENES
	public void StartLevel(Transform levelButton, int chapterNum, int levelNum)
	{
		// LevelNumber and the saved chapter are set before the load starts so that Level and the
		// environment path point at the new level.
		LevelNumber = levelNum;
		SaveManager.Instance.CurrentChapterNum = chapterNum;

		cameraMan.BeforeLoadLevel (levelButton);

		StartCoroutine(LoadScene(delayBeforeLoad));

		DevToDevAnalytics.Instance.ClickLevelButton(chapterNum, levelNum);
        FirebaseAnalytics.LogEvent("Buttons", "click_level_start", "level: " + levelNum + ", chapter: " + chapterNum);
        // Chapter and level are combined into one index using this chapter's level count; for
        // example, chapter 2, level 3 with 10 levels logs 23.
        FirebaseAnalytics.LogEvent("Buttons", "click_level_start_number", Instance.LevelNumber + chapterNum * Instance.chaptersScriptableObj.Chapters[chapterNum].levelsCount);
	}

	/// <summary>
	/// Runs only on the game's first start, and jumps straight to chapter 0, level 0 without the
	/// camera preparation that StartLevel does.
	/// </summary>
	public void FirstStartScene() {
		if (!SaveManager.Instance.FirstStart) {
			return;
		}
		LevelNumber = 0;
		SaveManager.Instance.CurrentChapterNum = 0;

		StartCoroutine(LoadScene(delayBeforeLoad));
	}

	/// <summary>
	/// For LevelScene, this enumerator finishes only after environment is set, so anything that
	/// waits on it can use the prefab.
	/// </summary>
	private IEnumerator OnSceneLoadingInProgress(string name)
	{
		switch (name) {
		case "Menu":
			break;
		case "LevelScene":
			yield return StartCoroutine(LoadEnvironmentFromPrefab());
			break;
		}
	}

	private IEnumerator LoadScene(float delay)
	{
		yield return new WaitForSeconds (delay); 
		if (SceneController.Instance != null) {
			SceneController.Instance.FadeAndLoadScene("LevelScene");
		}
	}

	/// <summary>
	/// Scenes other than Menu and LevelScene only update the camera and raise no event.
	/// </summary>
	private void AfterSceneLoad(string name)
	{
		cameraMan.AfterLevelLoad (name);

		switch (name) {
		case "Menu":
			if (MenuLoadedEvent != null)
			{
				MenuLoadedEvent ();
			}

			break;

		case "LevelScene":
			if (LevelSceneLoadedEvent != null)
			{
				LevelSceneLoadedEvent ();
			}
			break;
		}
	}

	public void BackToMenu()
	{
		cameraMan.BeforeBackToMenu ();

		StartCoroutine(LoadMenu(delayBeforeLoad));
	}

	private IEnumerator LoadMenu(float delay) 
	{
		yield return new WaitForSeconds (delay); 
		SceneController.Instance.FadeAndLoadScene("Menu");
	}

	#endregion
}
