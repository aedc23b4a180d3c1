/*
 * Holds the step or water limit of the current level and decides when the level is won or lost.
 * Start subscribes to the connection manager's rotation, waterfall and exit events. It reads the
 * mode and limits from the loader's level, or from the board's level in the generation room. The
 * per-mode watchers start when the sky becomes clear, or at once for limited water in the
 * generation room. Steps mode polls every frame. Water mode spends water on a timer while any
 * waterfall runs. Outcomes go out through WinGameEvent and GameOverEvent, which GameManager
 * handles, and this class also supplies the star rating and progress percentage.
 */
using UnityEngine;

using System.Collections;
using Sirenix.OdinInspector;
using System;

public class GameModeManager : MonoBehaviour
{
	#region vars
	public GameModesEnum GameMode;
	[SerializeField]
	private GameOverDialog gameOverDialog;
	[System.NonSerialized]
	public int undoCounter;
    [SerializeField]
    private float waterDrainSpeed = .5f;
	#endregion
	#region counters for game modes
	[SerializeField]
	private int StepsCountdown;
	[SerializeField]
	private int WaterCountdown;
	/// <summary>
	/// Number of waterfalls currently on, kept in step by the turn-on and turn-off handlers. Zero
	/// means no water is flowing.
	/// </summary>
	private int waterMultiplier;
	/// <summary>
	/// The limits set in Start. They default to 1, so GetTicks does not divide by zero before then.
	/// </summary>
	private int stepsCounterMax = 1;
	private int waterCounterMax = 1;
	#endregion
	#region events
	public delegate void WaterTickDelegate(int max, int count);
	public event WaterTickDelegate WaterTickEvent;
	public delegate void StepTickDelegate(int max, int count);
	public event StepTickDelegate StepTickEvent;

	public delegate void GameOverDelegate();
	public event GameOverDelegate GameOverEvent;

	public delegate void WinGameDeleagete(GameModesEnum gameMode);
	public event WinGameDeleagete WinGameEvent;
	#endregion

	private Coroutine WaterTickCoroutine;
	private Coroutine StepsModeFinishChecker;

	private bool exitFound;

	public int GetMax()
	{
		// Returns the remaining count, which equals the limit only until steps or water are spent.
		return this.GameMode == GameModesEnum.LimitedSteps ? StepsCountdown : WaterCountdown;
	}
    void Start()
    {
        ConnectionManager.Instance.FinishRotateEvent += OnFinishRotate;
        ConnectionManager.Instance.WaterFallTurnedOnEvent += OnWaterFallTurnedOn;
        ConnectionManager.Instance.WaterFallTurnOffEvent += OnWaterFallTurnOff;
        ConnectionManager.Instance.ExitFoundEvent += OnExitFound;
        ConnectionManager.Instance.ExitLostEvent += OnExitLost;
        if (SceneController.Instance != null)
            SceneController.Instance.cameraMan.clouds.SkyBecomeClear += OnSkyBecomeClear;

        if (!GameManager.Instance.IsGenerationRoom)
        {
            GameMode = LevelLoader.Instance.Level.LevelFeatures.GameMode;
            StepsCountdown = stepsCounterMax = LevelLoader.Instance.Level.LevelFeatures.StepsNum;
            WaterCountdown = waterCounterMax = LevelLoader.Instance.Level.LevelFeatures.WaterNum;
        }
        else
        {
            GameMode = BoardManager.Instance.level.LevelFeatures.GameMode;
            StepsCountdown = stepsCounterMax = BoardManager.Instance.level.LevelFeatures.StepsNum;
            WaterCountdown = waterCounterMax = BoardManager.Instance.level.LevelFeatures.WaterNum;
        }

        // The generation room starts the water timer at once instead of waiting for the clear sky.
        if (GameManager.Instance.IsGenerationRoom && GameMode == GameModesEnum.LimitedWater)
        {
            WaterTickCoroutine = StartCoroutine(WaterTimer());
        }

    }

    private void OnSkyBecomeClear()
    {
        undoCounter = 0;
        switch (GameMode)
        {
            // Simple mode needs no watcher, because OnExitFound starts its win check.
            case GameModesEnum.Simple:

                break;
            case GameModesEnum.LimitedSteps:
                StepsModeFinishChecker = StartCoroutine(StepsFinishCheck());
                break;
            case GameModesEnum.LimitedWater:
                WaterTickCoroutine = StartCoroutine(WaterTimer());
                break;
        }
    }

    void OnDisable()
	{
        if (ConnectionManager.Instance != null)
        {
            ConnectionManager.Instance.FinishRotateEvent -= OnFinishRotate;
            ConnectionManager.Instance.WaterFallTurnedOnEvent -= OnWaterFallTurnedOn;
            ConnectionManager.Instance.WaterFallTurnOffEvent -= OnWaterFallTurnOff;
            ConnectionManager.Instance.ExitFoundEvent -= OnExitFound;
            ConnectionManager.Instance.ExitLostEvent -= OnExitLost;
        }
        if (SceneController.Instance != null)
            SceneController.Instance.cameraMan.clouds.SkyBecomeClear -= OnSkyBecomeClear;
    }

    private void OnExitLost()
    {
        exitFound = false;
    }
    #region steps
    private IEnumerator StepsFinishCheck()
    {
        do
        {
            yield return null;
            // Wins when no waterfall is on, the exit is found, and the connection manager reports
            // no HasTeeAq.
            if (!ConnectionManager.Instance.HasTeeAq && waterMultiplier == 0 && exitFound)
            {
                this.WinGameEvent(this.GameMode);
                StopCoroutine(StepsModeFinishChecker);
                yield break;
            }
            // The second win path: no waterfall on, no water animation playing, and the exit
            // found.
            if (waterMultiplier == 0 &&
                ConnectionManager.Instance.waterAnimsCounter == 0 &&
                exitFound)
            {
                this.WinGameEvent(this.GameMode);
                StopCoroutine(StepsModeFinishChecker);
                yield break;
            }

        }
        while (ConnectionManager.Instance.waterAnimsCounter != 0 || StepsCountdown > 0);

        if (this.GameOverEvent != null)
        {
            this.GameOverEvent();
        }
    }
    #endregion
    #region water
    private IEnumerator WaterTimer()
    {
        do
        {
            yield return new WaitForSeconds(this.waterDrainSpeed);
            // Water is spent only while at least one waterfall is on, and the tick event is sent
            // only then. With WaterNum 10 and a 0.5 s speed, continuous flow runs out after 5 s.
            if (this.waterMultiplier > 0)
            {
                WaterCountdown--;
            }
            if (this.WaterTickEvent != null && this.waterMultiplier != 0)
            {
                this.WaterTickEvent(this.waterCounterMax, this.WaterCountdown);
            }
            if (waterMultiplier == 0 &&
                ConnectionManager.Instance.waterAnimsCounter == 0 &&
                exitFound)
            {
                this.WinGameEvent(this.GameMode);
                StopCoroutine(WaterTickCoroutine);
                yield break;
            }
        }
        while (WaterCountdown > 0);

        if (this.GameOverEvent != null)
        {
            this.GameOverEvent();
        }
        ConnectionManager.Instance.DrainAllWater();
    }
    private void OnWaterFallTurnedOn()
    {

        // Every waterfall is counted, so that its turn-off balances it. Turning on a waterfall
        // with no water left ends the game.
        this.waterMultiplier += 1;
        if (this.GameMode == GameModesEnum.LimitedWater && WaterCountdown == 0)
        {
            if (this.GameOverEvent != null)
            {
                this.GameOverEvent();
            }
            return;
        }
        // The sound plays only outside the generation room and is skipped when the turn-on ended
        // the game.
        if (!GameManager.Instance.IsGenerationRoom)
            SoundManager.Instance.PlaySound(AudioClipEnum.WaterFallIn);
    }
    private void OnWaterFallTurnOff()
    {
        this.waterMultiplier -= 1;
        if(!GameManager.Instance.IsGenerationRoom)
            if (this.waterMultiplier == 0) SoundManager.Instance.PlaySound(AudioClipEnum.WaterFallOut);
    }
    #endregion
    #region events
    private void OnExitFound()
    {
        exitFound = true;
        switch (GameMode)
        {
            case GameModesEnum.Simple:
                // Simple mode wins once no water animation is playing, if the exit is still found
                // and the game still runs then.
                StartCoroutine(SimpleWinCheck());
                break;
            // Steps and water modes only record the flag here, because their watcher coroutines
            // poll it.
            case GameModesEnum.LimitedSteps:
                break;
            case GameModesEnum.LimitedWater:
                break;
        }
    }

    private IEnumerator SimpleWinCheck()
    {
        // Waits frame by frame until no water animation is playing. The win is then given only if
        // the exit is still found and GameManager still marks the game as running.
        while (ConnectionManager.Instance.waterAnimsCounter != 0)
            yield return null;
        if (exitFound && GameManager.Instance.gameRunning)
            this.WinGameEvent(this.GameMode);
    }

	public LevelStateEnum GetLevelState()
	{
		// Simple mode always reports Passed.
		LevelStateEnum state = LevelStateEnum.Passed;
		switch (this.GameMode)
		{
			case GameModesEnum.LimitedSteps:
				state = this.CalculateStars(this.StepsCountdown, this.stepsCounterMax, this.GameMode);
				break;
			case GameModesEnum.LimitedWater:
				state = this.CalculateStars(this.WaterCountdown, this.waterCounterMax, this.GameMode);
				break;
		}
		return state;
	}

	private LevelStateEnum CalculateStars(int attemptsCount, int max, GameModesEnum gameMode)
	{
		LevelStateEnum state = LevelStateEnum.OneStar;
		switch (gameMode)
		{
			case GameModesEnum.LimitedSteps:
				// Steps use the absolute number left: 0–3 gives one star, 4–6 two, and 7 or more
				// three. A negative count keeps the default of one star.
				if (attemptsCount >= 0 && attemptsCount <= 3)
				{
					state = LevelStateEnum.OneStar;
				}
				if (attemptsCount >= 4 && attemptsCount <= 6)
				{
					state = LevelStateEnum.TwoStars;
				}
				if (attemptsCount >= 7)
				{
					state = LevelStateEnum.ThreeStars;
				}
				break;
			case GameModesEnum.LimitedWater:
				// Water uses the fraction left. For example, 3 of 10 gives 0.3 and two stars, and
				// 4 of 10 gives three stars.
				float percents = (float)attemptsCount / max;
				if (percents >= 0.4f)
				{
					state = LevelStateEnum.ThreeStars;
				}
				else if (percents >= 0.2f && percents < 0.4f)
				{
					state = LevelStateEnum.TwoStars;
				}
				else
				{
					state = LevelStateEnum.OneStar;
				}
				break;
		}
		return state;
	}
	private void OnFinishRotate(Shape shape, RotationType rotationType)
	{
		if (GameMode == GameModesEnum.LimitedSteps)
		{
			// A player's (COMMON) turn spends a step and any other rotation gives one back, so
			// turning a piece back restores its step.
			this.StepsCountdown += (rotationType == RotationType.COMMON) ? -1 : 1;
			if (this.StepTickEvent != null)
			{
				// Listeners get the limit and the new remaining count.
				this.StepTickEvent(this.stepsCounterMax, this.StepsCountdown);
			}
		}
	}
	#endregion
	
	#region restart
	public void OnRestart()
	{
		// Listeners are told the counters are full before the fields are reset, and the exit flag
		// is cleared so that no stale win condition remains.
		exitFound = false;
		if (this.GameMode == GameModesEnum.LimitedSteps && this.StepTickEvent != null)
		{
			this.StepTickEvent(this.stepsCounterMax, this.stepsCounterMax);
		}
		if (this.GameMode == GameModesEnum.LimitedWater && this.WaterTickEvent != null)
		{
			this.WaterTickEvent(this.waterCounterMax, this.waterCounterMax);
		}
		this.StepsCountdown = this.stepsCounterMax;
		this.WaterCountdown = this.waterCounterMax;
	}
	#endregion		

	#region undo
	public void Undo()
	{
		this.undoCounter++;
	}
    #endregion

    #region Analytics

	public int GetTicks()
	{
		if (this.GameMode == GameModesEnum.LimitedSteps)
		{
			// Percent of the limit already spent, truncated. A limit of 20 with 5 left gives 75.
			// Water uses the same formula.
			return (int)(((float)this.stepsCounterMax - this.StepsCountdown) / this.stepsCounterMax * 100f);
		}
		return (int)(((float)this.waterCounterMax - this.WaterCountdown) / this.waterCounterMax * 100f);
	}
    #endregion
    
}
