/*
 * Runs the life of one level: Start loads the board from the level loader (skipped in the
 * generation room) and subscribes to the mode manager's game-over and win events. Those events
 * lead to a win or lose dialog shown after an ad, a saved result on a win, and analytics events.
 * Restart fades the scene, resets the board, water and mode counters, then fades back. The
 * continue and back buttons either start the next level or return to the menu. Awake sets the
 * static Instance that other scripts use, and OnDisable removes the handlers that Start and
 * OnEnable added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Firebase.Analytics;
public class GameManager : MonoBehaviour
{
	public static GameManager Instance;
	public delegate void RestartDelegate ();
	public event RestartDelegate RestartEvent;

	public delegate void GameWinDelegate ();
	public event GameWinDelegate GameWinEvent;

	public delegate void GameLooseDelegate ();
	public event GameLooseDelegate GameLoseEvent;

	#region serializable fields for editor
	[SerializeField]
	private GameModeManager _gameModeManager;
	[SerializeField]
	private GameOverDialog gameOverDialog;
	#endregion

	public GameModeManager gameModeManager 
	{
		get{ return _gameModeManager; }
	}

	public BoardManager BoardScript;

	private float levelStartTime;

	public bool gameRunning { get; set; }

	public bool WinGame { get; private set; }

	public bool IsGenerationRoom { get; private set; }

	/// <summary>
	/// True when no chapter data is saved, or in the first session while fewer than two chapters
	/// are recorded. With SessionsCount 1 and one saved chapter it is true; with SessionsCount 2
	/// and any saved data it is false.
	/// </summary>
	public bool shouldLoadNextLevel
	{
		get 
		{
			return SaveManager.Instance.ChaptersData == null
				   || (SaveManager.Instance.SessionsCount == 1 && SaveManager.Instance.ChaptersData != null 
					   && SaveManager.Instance.ChaptersData.Count < 2);
		}
	}

	void Awake()
	{
		// The first instance becomes the singleton. A later duplicate destroys its whole
		// GameObject, not just this component.
		if (Instance == null)
		{
			Instance = this;
		}
		else if (Instance != this)
		{
			Destroy(this.gameObject);
		}
	}

	void Start () 
	{
		InitGame();

		this.gameModeManager.GameOverEvent += OnGameLose;
		this.gameModeManager.WinGameEvent += OnWinGame;
		gameRunning = IsGenerationRoom;
     
	}

	void OnEnable()
	{
		if(SceneController.Instance != null )
            SceneController.Instance.BeforeSceneUnload += BeforeSceneUnload;
	}

	void BeforeSceneUnload(string sceneName)
	{
	}
    #region win
    public void OnWinGame()
    {
		// Forwards the current mode, so callers without a mode argument take the same path as the
		// mode manager's win event.
		OnWinGame(gameModeManager.GameMode);
    }

    public void OnWinGame(GameModesEnum gameMode)
    {
		PowerManager.Instance.OnGameEnd();
        // Set before SaveGameWin runs, because that method saves only while this flag is true.
        WinGame = true;
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySound(AudioClipEnum.WinGame);
        }
        if (GameWinEvent != null)
        {
            GameWinEvent();
        }
        if (AdManager.Instance != null)
        {
            AdManager.Instance.OnGameOver();
        }
        ShowWinDialog();
        SaveGameWin();
    }

    private void SaveGameWin()
    {
        if (WinGame)
        {
            // The level state is the star rating from the mode manager. It is written to the local
            // save and then pushed to the cloud.
            LevelStateEnum state = gameModeManager.GetLevelState();
            SaveManager.Instance.SaveCurrentLevel(state);
            PlayGamesScript.Instance.SaveDataToCloud();
        }
    }
    #endregion

    void OnDisable()
    {
        this.gameModeManager.GameOverEvent -= OnGameLose;
        this.gameModeManager.WinGameEvent -= OnWinGame;
		if(SceneController.Instance != null )
			SceneController.Instance.BeforeSceneUnload -= BeforeSceneUnload;
		
    }

    private void InitGame()
    {
        // The generation room neither loads a level nor logs a level start.
        if (IsGenerationRoom)
            return;

        if (LevelLoader.Instance.environment != null)
            Instantiate(LevelLoader.Instance.environment);

        BoardScript.LoadFromScriptableObj(LevelLoader.Instance.Level);
        // Start time for the playtime values that the win, lose and back handlers send.
        levelStartTime = Time.time;

        StartCoroutine(DelayedLogEvent());
    }
    IEnumerator DelayedLogEvent()
    {
        yield return new WaitForSeconds(3);
        DevToDevAnalytics.Instance.StartLevel(SaveManager.Instance.CurrentChapterNum,LevelLoader.Instance.LevelNumber);
		// The global level number is the level index plus the chapter index times the current
		// chapter's level count. For chapter 2, level 3 and 10 levels per chapter it is 23. The
		// other events in this class compute it the same way.
		Firebase.Analytics.FirebaseAnalytics.LogEvent(
            "level_start","level_number",LevelLoader.Instance.LevelNumber + SaveManager.Instance.CurrentChapterNum * LevelLoader.Instance.chaptersScriptableObj.Chapters[SaveManager.Instance.CurrentChapterNum].levelsCount);
    }
    void ShowWinDialog()
    {
        this.gameRunning = false;
        int chapterNum = 0;
        int levelNum = 0;
        // In the generation room the chapter and level stay 0 and the camera is not told that the
        // level is passed.
        if (!IsGenerationRoom)
        {
            chapterNum = SaveManager.Instance.CurrentChapterNum;
            levelNum = LevelLoader.Instance.LevelNumber;
            LevelLoader.Instance.cameraMan.OnLevelPassed();
        }
		// The level state enum is cast straight to a star count for the dialog and analytics.
		int starsEarned = (int)this.gameModeManager.GetLevelState();
        // The lambda captures the local values, so the win dialog opens with them once the ad step
        // calls back.
        gameOverDialog.ShowAdThenDialog(new GameOverDialog.Dialog(
            () => { gameOverDialog.ShowWinDialog(chapterNum, levelNum, starsEarned); }));

        // Whole seconds since the level start or last restart, truncated.
        int levelPlaytime = (int)(Time.time - levelStartTime);
        int progress = gameModeManager.GetTicks();
        int undoCount = this.gameModeManager.undoCounter;
        DevToDevAnalytics.Instance.LevelWin(chapterNum,levelNum,levelPlaytime,progress,undoCount,starsEarned);
        FirebaseAnalytics.LogEvent(
            "Level_complete","level_name","level: " + levelNum + ", chapter: " + chapterNum);
        FirebaseAnalytics.LogEvent(
            "Level_complete","level_number",levelNum + chapterNum * LevelLoader.Instance.chaptersScriptableObj.Chapters[chapterNum].levelsCount);
    }

    #region end game
    public void OnGameLose()
    {
        // Nothing happens in the generation room, so no dialog opens and no analytics are sent
        // there.
        if (!IsGenerationRoom)
        {
            PowerManager.Instance.OnGameEnd();
            AdManager.Instance.OnGameOver();
            this.gameRunning = false;
            if (GameLoseEvent != null)
            {
                GameLoseEvent();
            }
            if (LevelLoader.Instance.cameraMan != null)
            {
                LevelLoader.Instance.cameraMan.OnLevelPassed();
            }
            gameOverDialog.ShowAdThenDialog(new GameOverDialog.Dialog(
                () => { gameOverDialog.ShowLooseDialog(SaveManager.Instance.CurrentChapterNum, LevelLoader.Instance.LevelNumber); }
            ));

            int chapterNum = SaveManager.Instance.CurrentChapterNum;
            int levelNum = LevelLoader.Instance.LevelNumber;
            int levelPlaytime = (int)(Time.time - levelStartTime);
            // Progress on a loss is the board's count of steps still needed to win, not the mode
            // manager's percentage.
            int progress = BoardScript.HowMuchStepsLeftToWin();
            int undoCount = this.gameModeManager.undoCounter;
            DevToDevAnalytics.Instance.LevelLose(chapterNum,levelNum,levelPlaytime,undoCount,progress);
            FirebaseAnalytics.LogEvent(
                "Level_lose","level_name","level: " + levelNum + ", chapter: " + chapterNum);
            FirebaseAnalytics.LogEvent(
                "Level_lose","level_number",levelNum + chapterNum * LevelLoader.Instance.chaptersScriptableObj.Chapters[chapterNum].levelsCount);
        }
    }
    #endregion

    #region click btn
    IEnumerator FadeForRestart()
    {
        // Waits for the fade to 1 to finish before touching the board.
        yield return StartCoroutine(SceneController.Instance.Fade(1.0F));
        BoardScript.Restart();
        ConnectionManager.Instance.DrainAllWater();
        if (RestartEvent != null)
        {
            RestartEvent();
        }
        // Mode counters are reset after RestartEvent listeners run.
        this.gameModeManager.OnRestart();
        yield return new WaitForSeconds(0.5f);
        LevelLoader.Instance.cameraMan.OnClickRestart();
        yield return StartCoroutine(SceneController.Instance.Fade(0.0F));
        // Win and final-module flags and the start time are cleared only after the fade back
        // completes, and then a new level start is logged.
        WinGame = false;
        ConnectionManager.Instance.IsFinalModuleBeforeLoseFound = false;
        levelStartTime = Time.time;
        DevToDevAnalytics.Instance.StartLevel(SaveManager.Instance.CurrentChapterNum, LevelLoader.Instance.LevelNumber);
        FirebaseAnalytics.LogEvent(
			"level_start","level_number",LevelLoader.Instance.LevelNumber + SaveManager.Instance.CurrentChapterNum * LevelLoader.Instance.chaptersScriptableObj.Chapters[SaveManager.Instance.CurrentChapterNum].levelsCount);
    }
    void Restart()
    {
        StartCoroutine(FadeForRestart());
        // The ad manager is notified at once and does not wait for the fade coroutine.
        AdManager.Instance.OnGameStart();
    }

    public void OnClickRestart()
    {
        // Ignored while a level is in progress.
        if (gameRunning == false)
        {

            // The star state is clamped to 0–3 before it is reported as progress.
            int progress = Mathf.Clamp((int)this.gameModeManager.GetLevelState(), 0, 3);
            DevToDevAnalytics.Instance.ClickRestartButton(SaveManager.Instance.CurrentChapterNum,LevelLoader.Instance.LevelNumber, progress);
            this.Restart();
        }
    }

    public void OnClickContinue()
    {
        DevToDevAnalytics.Instance.ClickContinueButton(SaveManager.Instance.CurrentChapterNum,LevelLoader.Instance.LevelNumber);
        FirebaseAnalytics.LogEvent(
            "click_continue","level_number",LevelLoader.Instance.LevelNumber + SaveManager.Instance.CurrentChapterNum * LevelLoader.Instance.chaptersScriptableObj.Chapters[SaveManager.Instance.CurrentChapterNum].levelsCount);

        // Moves to the next chapter after a chapter's last level, except on the final chapter.
        // This runs after the analytics event, so that event reports the old chapter.
        if (LevelLoader.Instance.IsLastLevelAtChapter && SaveManager.Instance.CurrentChapterNum != LevelLoader.Instance.ChaptersCount - 1)
        {
            SaveManager.Instance.CurrentChapterNum += 1;
        }
        // The next level loads only when shouldLoadNextLevel holds and the finished level was not
        // the chapter's last. Otherwise play returns to the menu.
        if (shouldLoadNextLevel & !LevelLoader.Instance.IsLastLevelAtChapter)
        {
            LevelLoader.Instance.StartLevel(this.transform, SaveManager.Instance.CurrentChapterNum , LevelLoader.Instance.LevelNumber + 1);
        }
        else
        {
            LevelLoader.Instance.cameraMan.BeforeBackToMenu();
            LevelLoader.Instance.BackToMenu();
            AdManager.Instance.OnMenu();
        }
    }

    public void OnClickBackButton()
    {
        DevToDevAnalytics.Instance.ClickBackButton(SaveManager.Instance.CurrentChapterNum,LevelLoader.Instance.LevelNumber);
        int chapterNum = SaveManager.Instance.CurrentChapterNum;
        int levelNum = LevelLoader.Instance.LevelNumber;
        int levelPlaytime = (int)(Time.time - levelStartTime);
        int progress = BoardScript.HowMuchStepsLeftToWin();
        int undoCount = this.gameModeManager.undoCounter;
        // Leaving through the back button is reported as a level loss with the same values as a
        // real loss.
        DevToDevAnalytics.Instance.LevelLose(chapterNum,levelNum,levelPlaytime,undoCount,progress);
        FirebaseAnalytics.LogEvent(
            "click_back","level_number",LevelLoader.Instance.LevelNumber + SaveManager.Instance.CurrentChapterNum * LevelLoader.Instance.chaptersScriptableObj.Chapters[SaveManager.Instance.CurrentChapterNum].levelsCount);
        LevelLoader.Instance.cameraMan.BeforeBackToMenu();
        LevelLoader.Instance.BackToMenu();
        AdManager.Instance.OnMenu();
    }
    #endregion
}
