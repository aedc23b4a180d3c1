// One test per job of ../shared/jobs.md, each played through the start (World.Start) and the engine
// stand-in's loop as a player would: launches, taps, clicks, keys and touches, then the game's state.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Buttons;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test sets up a device with Launch, Returning or World.Start, drives input with
/// Engine.Click, Key and Touches, and lets game time pass with Engine.Run, Step or Until. It then
/// asserts on objects found by hierarchy path, on the SaveManager, GameManager and BoardManager
/// singletons, and on lines the game printed. Console output is captured into log for each test
/// instance and restored in Dispose, which also clears the static PaidStore switch. Piece, Tap,
/// Turn and Ends need a level to be loaded, while LevelButton, OpenLevel and ChapterOpen need the
/// Menu.
/// </summary>
public class JobsTests : Play, IDisposable
{
    /// <summary>
    /// Each array passed to Returning is one chapter's level states in level order, so new[] { P, O
    /// } means level 0 passed and level 1 open, and any level after the array's end has no saved
    /// state.
    /// </summary>
    const LevelStateEnum O = LevelStateEnum.Open, P = LevelStateEnum.Passed;
    /// <summary>
    /// Collects everything the game prints during the test, and Saw, Tail and AdShown search it;
    /// console keeps the real writer so it can be put back.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    public JobsTests()
    {
        // xUnit builds a new instance for every test, so each test starts with an empty log.
        Console.SetOut(log);
    }

    /// <summary>
    /// PaidStore.On is static and is set by Job15 and the donation test, so it is turned off here
    /// before the base Dispose runs, which keeps it from carrying into later tests.
    /// </summary>
    void IDisposable.Dispose()
    {
        Console.SetOut(console);
        PaidStore.On = false;
        Dispose();
    }

    // A device that has played before (settings and progress on disk), launched into the Menu.
    void Returning(int unlock = 0, AppStore? store = null, string data = null, params LevelStateEnum[][] chapters)
    {
        // With data null the default Data folder is reset and later started through Launch; any
        // other folder stands for a second install with its own files.
        Engine.Reset(data ?? Data);
        // FIRST_START 0 and one earlier session make the start a returning one, so the game opens
        // the Menu instead of the first level; Job01 shows that the next session is counted as 2.
        PlayerPrefs.SetInt(Tags.FIRST_START, 0);
        PlayerPrefs.SetInt(Tags.SESSIONS_COUNT, 1);
        // unlock goes straight into UNLOCK_TYPE; the fixed-piece test passes 2 so that chapter 2,
        // which is locked by default (Job16), can be opened.
        PlayerPrefs.SetInt(Tags.UNLOCK_TYPE, unlock);
        // The progress is written to the save file before the game starts, so SaveManager reads it
        // on launch. With no chapters nothing is written, and ChaptersData stays null, as Job15's
        // first step asserts.
        if (chapters.Length > 0)
        {
            SaveGameSystem.SaveGame(new Saves { ChaptersData = chapters.Select(c => new LevelsData { LevelsState = c.ToList() }).ToList() }, Tags.SAVE_NAME);
        }
        // Only the default folder goes through Launch, which takes the store. Another folder is
        // started directly with World.Start (third argument 0) and 8 seconds of frames.
        if (data == null)
        {
            Launch(false, store);
        }
        else
        {
            World.Start(data, Cloud, 0, store);
            Engine.Run(8);
        }
    }

    /// <summary>
    /// Lets a test pass chapter arrays alone; a LevelStateEnum[] argument cannot bind to the int
    /// first parameter of the full overload, so such calls resolve here.
    /// </summary>
    void Returning(params LevelStateEnum[][] chapters) => Returning(0, null, null, chapters);

    // From the Menu: scroll to the chapter with Next, then click the level's button.
    static void OpenLevel(int chapter, int level)
    {
        // Scrolling only goes forward, one Next click per chapter with 1.5 s each for the scroll.
        // A chapter before the current one gets no clicks, and the click on its level then targets
        // a hidden chapter. The final 8 s covers the scene switch before the scene name is
        // checked.
        for (int c = Find("Chapters").GetComponent<ChapterSelector>().GetActiveChapter(); c < chapter; c++) Click("Chapters/Next", 1.5f);
        Click($"Chapters/Scrollable/Chapter {chapter}/Levels/Level {level}", 8);
        Assert.Equal("LevelScene", Scene);
    }

    static string Scene => SceneManager.GetActiveScene().name;
    static GameModeManager Mode => GameManager.Instance.gameModeManager;
    /// <summary>
    /// Cells are numbered in BoardManager.boardCellList order; on the first level that list has 16
    /// cells (Job23).
    /// </summary>
    static Shape Piece(int cell) => BoardManager.Instance.boardCellList[cell].GetComponentInChildren<Shape>();
    static ModuleConnector[] Ends(int cell) => BoardManager.Instance.boardCellList[cell].GetComponentInChildren<AbstractShape>().GetExits();
    /// <summary>
    /// World yaw in degrees. On the first level cell 6 starts at 90, and each tap adds 90 once its
    /// animation ends (Job04, Job10, Job11).
    /// </summary>
    static float Turn(int cell) => Piece(cell).transform.eulerAngles.y;
    static string Text(string path) => Find(path).GetComponent<Text>().text;
    static bool Interactable(string button) => Find("GameOverDialog/" + button).GetComponent<Button>().interactable;
    static MenuLevelButton LevelButton(int c, int l) => Find($"Chapters/Scrollable/Chapter {c}/Levels/Level {l}").GetComponent<MenuLevelButton>();
    /// <summary>
    /// Reads SaveManager's in-memory progress, not the save file.
    /// </summary>
    static LevelStateEnum Saved(int c, int l) => SaveManager.Instance.ChaptersData[c].LevelsState[l];
    static StyleScriptableObject Style => global::Style.Instance.style;
    /// <summary>
    /// The fader starts at alpha 1, which is black, on a fresh start and is 0 once a scene is fully
    /// shown (Job01).
    /// </summary>
    static float Fader => Find("Canvas/Fader").GetComponent<CanvasGroup>().alpha;

    /// <summary>
    /// Waits 0.7 s unless told otherwise; Job04 shows a turn is still under way 0.05 s after the
    /// tap and is complete after one more second.
    /// </summary>
    static void Tap(int cell, float wait = 0.7f)
    {
        Engine.Click(Piece(cell).gameObject);
        Engine.Run(wait);
    }

    static void Taps(params int[] cells)
    {
        foreach (int c in cells) Tap(c);
    }

    // Frames until the condition holds (at most that many seconds).
    static void Until(Func<bool> condition, float seconds = 10)
    {
        // The condition is checked before every step, so a condition that already holds costs no
        // frame. The deadline is game time from Time.time, so a condition that never holds fails
        // after that many simulated seconds, not wall-clock time.
        for (float end = Time.time + seconds; !condition(); Engine.Step())
        {
            Assert.True(Time.time < end, "timed out");
        }
    }

    static void Won() => Until(() => GameManager.Instance.WinGame);

    /// <summary>
    /// The whole captured log is searched, so a line printed by an earlier launch in the same test
    /// also counts; a failure shows the last 3000 characters.
    /// </summary>
    void Saw(string text) => Assert.True(log.ToString().Contains(text), "not printed: " + text + "\n" + Tail());

    /// <summary>
    /// Math.Max keeps the start at 0 when less than 3000 characters were printed.
    /// </summary>
    string Tail() => log.ToString().Substring(Math.Max(0, log.ToString().Length - 3000));

    // The smallest value over that many seconds of frames.
    static float Lowest(float seconds, Func<float> value)
    {
        // The value is sampled once before the first step and after every step until the deadline.
        // Passing a negated value gives the highest value, as Job03 does with a button's scale.
        float low = value();
        for (float end = Time.time + seconds; Time.time < end; Engine.Step()) low = Math.Min(low, value());
        return low;
    }

    static void Near(Color expected, Color actual)
    {
        // Colors count as equal when the summed absolute difference of the four channels is under
        // 0.001.
        Assert.True(Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b) + Mathf.Abs(expected.a - actual.a) < 1e-3f, expected + " != " + actual);
    }

    [Fact]
    public void Job01_FirstLaunchPlaysTheFirstLevelLaterLaunchesOpenTheMenu()
    {
        // No prefs or saves exist yet, so this start is the first launch; Until waits only for the
        // fader to exist, to see it begin fully black.
        World.Start(Data, Cloud);
        Until(() => Engine.Find("Canvas/Fader") != null);
        Assert.Equal(1f, Fader);
        Engine.Run(8);
        Assert.Equal("LevelScene", Scene);
        Assert.Equal(0, LevelLoader.Instance.LevelNumber);
        Assert.Equal(0, SaveManager.Instance.CurrentChapterNum);
        Assert.False(SaveManager.Instance.FirstStart);
        Assert.Equal(0f, Fader);
        // The first launch counts as session 1 and goes straight into level 0 of chapter 0 without
        // the Menu.
        Saw("[DevToDev] user_data Sessions=1");

        // The same Data folder is started again, so this launch finds the saved first-start flag
        // and opens the Menu as session 2.
        World.Start(Data, Cloud);
        Engine.Run(8);
        Assert.Equal("Menu", Scene);
        Assert.Equal(0f, Fader);
        Assert.Equal(2, SaveManager.Instance.SessionsCount);
        Saw("[DevToDev] user_data Sessions=2");
    }

    [Fact]
    public void Job02_BrowsingChaptersScrollsAndUpdatesIndicatorsBackgroundButtonsAndCulling()
    {
        Returning();
        var selector = Find("Chapters").GetComponent<ChapterSelector>();
        var prev = Find("Chapters/Prev").GetComponent<ChangeChapterButton>();
        var next = Find("Chapters/Next").GetComponent<ChangeChapterButton>();
        var background = Find("Background");
        Assert.False(prev.clickable);
        // Chapters other than the one in view are inactive, and Chapter 0 is the one shown first.
        Assert.False(Find("Chapters/Scrollable/Chapter 1").activeSelf);

        Click("Chapters/Next", 2);
        Assert.Equal(1, selector.GetActiveChapter());
        Assert.Equal(-25f, selector.scrollable.localPosition.x, 2);
        Assert.True(Find("Chapters/Scrollable/Chapter 1").activeSelf);
        Assert.False(Find("Chapters/Scrollable/Chapter 0").activeSelf);
        Assert.True(prev.clickable);
        Near(Style.button3DNormal, Find("Chapters/ChapterIndicators/Indicator 1/selected").GetComponent<TextMesh>().color);
        Assert.Equal(0f, Find("Chapters/ChapterIndicators/Indicator 0/selected").GetComponent<TextMesh>().color.a, 3);
        Near(background.GetComponent<BackgroundGradient>().colors[1].colorTop, background.GetComponent<MeshRenderer>().sharedMaterial.GetColor("_ColorTop"));

        // After the second Next the button is no longer clickable, so the third click leaves the
        // selector on chapter 2, the last one.
        Click("Chapters/Next", 2);
        Assert.False(next.clickable);
        Click("Chapters/Next", 2);
        Assert.Equal(2, selector.GetActiveChapter());

        // An indicator jumps straight to its chapter, here from 2 back to 0, with no steps in
        // between.
        Click("Chapters/ChapterIndicators/Indicator 0", 2);
        Assert.Equal(0, selector.GetActiveChapter());
        Assert.Equal(0f, selector.scrollable.localPosition.x, 2);
        Assert.False(prev.clickable);
    }

    [Fact]
    public void Job03_LevelButtonsShowTheirSavedStateAndStartTheirLevel()
    {
        // Chapter 0 has level 0 Passed, which shows no stars sprite, and level 1 TwoStars, which
        // shows "stars_1". Chapter 1 has only level 0 open, so its level 1 has no saved state and
        // is locked.
        Returning(new[] { P, LevelStateEnum.TwoStars }, new[] { O });
        Assert.Equal(P, LevelButton(0, 0).buttonState);
        Assert.Equal("level_passed_0", LevelButton(0, 0).normalRenderer.sprite.name);
        Assert.Null(Find("Chapters/Scrollable/Chapter 0/Levels/Level 0/stars").GetComponent<SpriteRenderer>().sprite);
        Assert.Equal("stars_1", Find("Chapters/Scrollable/Chapter 0/Levels/Level 1/stars").GetComponent<SpriteRenderer>().sprite.name);

        Click("Chapters/Next", 2);
        var open = LevelButton(1, 0);
        var locked = LevelButton(1, 1);
        Assert.Equal(O, open.buttonState);
        Assert.Equal("level_normal_0", open.normalRenderer.sprite.name);
        // The open button's scale must rise above 1.05 at some frame within 3 s, so it pulses.
        Assert.True(Lowest(3, () => -open.transform.localScale.x) < -1.05f);
        Assert.False(locked.clickable);
        Near(Style.button3DDisabled, locked.normalRenderer.color);

        // A click on the locked button leaves the game in the Menu even after 3 s.
        Engine.Click(locked.gameObject);
        Engine.Run(3);
        Assert.Equal("Menu", Scene);

        // The clouds start within 0.1 s of the click, well before the level scene is loaded.
        Engine.Click(open.gameObject);
        Engine.Run(0.1f);
        Assert.True(Find("Main Camera/Clouds").GetComponent<ParticleSystem>().isPlaying);
        Engine.Run(8);
        Assert.Equal("LevelScene", Scene);
        Assert.Equal(1, SaveManager.Instance.CurrentChapterNum);
        Assert.Equal(0, LevelLoader.Instance.LevelNumber);
        // Chapter 1 level 0 is the limited-water level also used by Job06 and Job09.
        Assert.Equal(GameModesEnum.LimitedWater, Mode.GameMode);
    }

    [Fact]
    public void Job04_TapsTurnPiecesAndWaterFlowsSpillsDrainsAndWins()
    {
        Launch();
        // The non-starter end of cell 2 is where water enters the board, and it spills (WaterFall)
        // until a piece connects to it.
        ModuleConnector inlet = Ends(2).First(e => !e.IsStarter);
        Assert.Equal(WaterStateEnum.WaterFall, inlet.WaterState);
        Assert.True(inlet.waterfall.particleSystem.isPlaying);
        // The vertices of the combined board mesh are kept so the test can show that the mesh is
        // rebuilt after a turn.
        Vector3[] batched = Find("Board(Clone)").GetComponent<MeshFilter>().sharedMesh.vertices;

        // 0.05 s into the turn the piece is lifted (local y above 0), partly turned (yaw strictly
        // between 91 and 179) and its child 4 sprite is fading.
        Tap(6, 0.05f);
        Assert.InRange(Turn(6), 91f, 179f);
        Assert.True(Piece(6).transform.localPosition.y > 0);
        Assert.True(Piece(6).transform.GetChild(4).GetComponent<SpriteRenderer>().color.a < 1);
        // After the turn cell 6 is at 180 degrees and back down. Water now flows in at cell 2,
        // none of cell 6's ends is dry, and at least one of them spills because the path ends
        // there.
        Engine.Run(1);
        Assert.Equal(180f, Turn(6), 1);
        Assert.Equal(0f, Piece(6).transform.localPosition.y, 3);
        Assert.NotEqual(batched, Find("Board(Clone)").GetComponent<MeshFilter>().sharedMesh.vertices);
        Assert.Equal(WaterStateEnum.WaterTurnOn, inlet.WaterState);
        Assert.All(Ends(6), e => Assert.NotEqual(WaterStateEnum.WaterTurnOff, e.WaterState));
        Assert.Contains(Ends(6), e => e.WaterState == WaterStateEnum.WaterFall);

        // A second tap turns cell 6 to 270 degrees and disconnects it: all its ends go dry and the
        // inlet spills again.
        Tap(6, 2);
        Assert.All(Ends(6), e => Assert.Equal(WaterStateEnum.WaterTurnOff, e.WaterState));
        Assert.Equal(WaterStateEnum.WaterFall, inlet.WaterState);

        // The third tap brings cell 6 to 0 degrees, and the win after the tap on cell 10 shows
        // this straight piece (Job23) connects at 0 as it did at 180.
        Tap(6, 1);
        Tap(10, 0.1f);
        Won();
        Assert.All(Ends(13), e => Assert.Equal(WaterStateEnum.WaterTurnOn, e.WaterState));
    }

    [Fact]
    public void Job04_FixedPiecesNeverTurnAndTeesFeedBothOtherEnds()
    {
        // Unlock type 2 and three chapters, the last with level 1 open, let OpenLevel reach
        // chapter 2 level 1.
        Returning(2, null, null, new[] { P, P }, new[] { P, P }, new[] { P, O });
        OpenLevel(2, 1);
        // Cell 5 holds a fixed tee: its yaw stays 180 after a tap. With water in it, one end
        // spills and two carry water.
        Tap(5);
        Assert.Equal(180f, Turn(5), 1);
        ModuleConnector[] fixedTee = Ends(5);
        Assert.Equal(1, fixedTee.Count(e => e.WaterState == WaterStateEnum.WaterFall));
        Assert.Equal(2, fixedTee.Count(e => e.WaterState == WaterStateEnum.WaterTurnOn));

        // Cell 10 is tapped twice, so this solution needs five taps on four cells.
        Taps(14, 10, 10, 6, 9);
        Won();
        Assert.All(Ends(10), e => Assert.Equal(WaterStateEnum.WaterTurnOn, e.WaterState));
    }

    [Fact]
    public void Job05_LimitedStepsCountsTurnsUndoGivesBackAndRunningOutLoses()
    {
        Returning(new[] { P, O });
        OpenLevel(0, 1);
        TextMesh counter = Find("StepsIndicator/Icon/Counter").GetComponent<TextMesh>();
        // Chapter 0 level 1 starts with 11 steps: each turn costs one and Undo returns it.
        Assert.Equal("11", counter.text);
        Assert.Equal("StepsSign(Clone)", Find("GameModeSigns").transform.GetChild(0).name);
        Assert.False(Find("WaterIndicator").activeSelf);

        Tap(6);
        Assert.Equal("10", counter.text);
        Click("UI/Undo");
        Assert.Equal("11", counter.text);

        // Eleven turns on cell 9 use every step without a win, so the game stops.
        for (int i = 0; i < 11; i++) Tap(9);
        Assert.Equal("0", counter.text);
        Until(() => !GameManager.Instance.gameRunning);
        Assert.False(GameManager.Instance.WinGame);
        // After the game has stopped, a tap no longer costs a step and the counter stays at 0.
        Tap(9);
        Assert.Equal("0", counter.text);
    }

    [Fact]
    public void Job06_LimitedWaterDrainsWhileWaterFallsAndGivesStarsFromWaterLeft()
    {
        Returning(new[] { P, P }, new[] { O });
        OpenLevel(1, 0);
        Transform bar = Find("WaterIndicator/Icon/Bar").transform;
        Assert.Equal("WaterSign(Clone)", Find("GameModeSigns").transform.GetChild(0).name);
        Assert.False(Find("StepsIndicator").activeSelf);
        // GetMax is the water left on this level. It must be between 1 and 29 because the bar
        // shows it as a share of 30, so 15 units would give a bar scale of 0.5.
        int water = Mode.GetMax();
        Assert.InRange(water, 1, 29);
        Assert.Equal(water / 30f, bar.localScale.z, 3);

        // 4 units are used in 2 s while water spills at the start, which is 2 per second.
        Engine.Run(2);
        Assert.Equal(water - 4, Mode.GetMax());
        Taps(9, 10, 10, 10);
        Won();
        Assert.Equal(LevelStateEnum.TwoStars, Saved(1, 0));
        // Two stars are saved with 20% to 40% of 30 left, which is 6 to 12 units.
        Assert.InRange(Mode.GetMax() / 30f, 0.2f, 0.4f);
    }

    [Fact]
    public void Job07_SimpleLevelWinsWithThePassedState()
    {
        Returning(new[] { P, P }, new[] { P, O });
        OpenLevel(1, 1);
        Assert.False(Find("StepsIndicator").activeSelf);
        Assert.False(Find("WaterIndicator").activeSelf);
        // No sign is spawned for a simple level, and neither counter is shown.
        Assert.Equal(0, Find("GameModeSigns").transform.childCount);

        Taps(12, 17, 17);
        Won();
        Assert.Equal(P, Saved(1, 1));
        Engine.Run(5);
        // A Passed win shows no first star even after the dialog has had 5 s to appear.
        Assert.False(Find("GameOverDialog/Stars/Star1").GetComponent<Image>().enabled);
    }

    [Fact]
    public void Job08_WinAtAChaptersLastLevelSavesStarsOpensTheNextChapterAndShowsTheDialog()
    {
        Returning(new[] { P, O });
        OpenLevel(0, 1);
        // The camera position is kept to show that it moves to the chapter's final-level view
        // after this win.
        Vector3 camera = Camera.main.transform.position;
        Taps(6, 6, 10, 14);
        Won();
        // Level 1 is the last level of chapter 0: the win saves three stars and opens level 0 of
        // chapter 1.
        Assert.Equal(LevelStateEnum.ThreeStars, Saved(0, 1));
        Assert.Equal(O, Saved(1, 0));
        Assert.True(Find("Confetti").GetComponent<ParticleSystem>().isPlaying);
        Saw("[DevToDev] progression_end \"Chapter 0 Level 1\" success=True");
        Saw("spent=Ticks:36,Undo:0 earned=Stars:3");
        Saw("[Firebase Analytics] Level_complete level_number=1");

        // At 3.45 s only the first star is shown and Continue is still disabled; the second star
        // follows 0.3 s later and the third within another second, when Continue turns on.
        Engine.Run(3.45f);
        Assert.False(Interactable("Continue"));
        Assert.Contains(Text("GameOverDialog/Title"), Enumerable.Range(0, 7).Select(i => SmartLocalization.LanguageManager.Instance.GetTextValue("GameWin" + i)));
        // The chapter index becomes a Roman numeral and the level index is counted from 1, so
        // chapter 0 level 1 reads "I - Level 2" (and chapter 1 level 0 reads "II - Level 1" in
        // Job09).
        Assert.Equal("I - Level 2", Text("GameOverDialog/ChapterAndLevel"));
        Assert.True(Find("GameOverDialog/Stars/Star1").GetComponent<Image>().enabled);
        Assert.False(Find("GameOverDialog/Stars/Star2").GetComponent<Image>().enabled);
        Assert.True(Find("SoundManager/EfxSource").GetComponent<AudioSource>().isPlaying);
        Engine.Run(0.3f);
        Assert.True(Find("GameOverDialog/Stars/Star2").GetComponent<Image>().enabled);
        Assert.False(Find("GameOverDialog/Stars/Star3").GetComponent<Image>().enabled);
        Engine.Run(1);
        Assert.True(Find("GameOverDialog/Stars/Star3").GetComponent<Image>().enabled);
        Assert.True(Interactable("Continue"));
        Assert.Equal(LevelLoader.Instance.chaptersScriptableObj.Chapters[0].finalLevelCameraPos, Camera.main.transform.position);
        Assert.NotEqual(camera, Camera.main.transform.position);
    }

    [Fact]
    public void Job09_RunningOutOfWaterShowsTheLoseDialog()
    {
        Returning(new[] { P, P }, new[] { O });
        OpenLevel(1, 0);
        // Until is given 30 s of game time because the level's water must drain completely with no
        // taps.
        Until(() => !GameManager.Instance.gameRunning, 30);
        Assert.Equal(0, Mode.GetMax());
        Engine.Run(2);
        Assert.Equal("Out of luck", Text("GameOverDialog/Title"));
        Assert.Equal("II - Level 1", Text("GameOverDialog/ChapterAndLevel"));
        Assert.False(Find("GameOverDialog/Stars").activeSelf);
        Assert.True(Interactable("Back"));
        Saw("[DevToDev] Level_Lose Chapter=1 Level=0");

        // Back waits 8 s for the switch to the Menu before the scene is checked.
        Click("GameOverDialog/Back", 8);
        Assert.Equal("Menu", Scene);
        Saw("[DevToDev] Click_Back_Button Chapter=1 Level=0");
    }

    [Fact]
    public void Job10_RestartTurnsTheBoardBackAndStartsTheWaterAgain()
    {
        Launch();
        Taps(6, 10);
        Won();
        Engine.Run(2);
        // Half a second after Restart the screen is fading and the button is disabled, so a second
        // press is refused.
        Click("GameOverDialog/Restart", 0.5f);
        Assert.True(Fader > 0.3f);
        Assert.False(Interactable("Restart"));
        Engine.Run(6);
        Assert.Equal(0f, Fader);
        // After the reload the board is back to its starting yaws, 90 for cell 6 and 0 for cell
        // 10, and the water spills at the inlet again.
        Assert.Equal(90f, Turn(6), 1);
        Assert.Equal(0f, Turn(10), 1);
        Assert.False(GameManager.Instance.WinGame);
        Assert.True(GameManager.Instance.gameRunning);
        Assert.Equal(WaterStateEnum.WaterFall, Ends(2).First(e => !e.IsStarter).WaterState);
        Assert.All(Ends(13), e => Assert.Equal(WaterStateEnum.WaterTurnOff, e.WaterState));
        Saw("[DevToDev] Click_Restart_Button Chapter=0 Level=0 Stars=0");
    }

    [Fact]
    public void Job10_ContinueBackMenuAndEscapeLeaveTheLevel()
    {
        Returning(new[] { P, O });
        OpenLevel(0, 1);
        Taps(6, 6, 10, 14);
        Won();
        Engine.Run(4.5f);
        // Continue after a chapter's last level opens the Menu scrolled to the next chapter, which
        // has become the current one.
        Click("GameOverDialog/Continue", 8);
        Assert.Equal("Menu", Scene);
        Assert.Equal(1, SaveManager.Instance.CurrentChapterNum);
        Assert.Equal(1, Find("Chapters").GetComponent<ChapterSelector>().GetActiveChapter());

        OpenLevel(1, 0);
        // Escape in a level returns to the Menu like the Back button.
        Engine.Key(KeyCode.Escape);
        Engine.Run(8);
        Assert.Equal("Menu", Scene);

        OpenLevel(1, 0);
        // Menu is pressed and the test waits for the fade to reach full black.
        Engine.Click(Find("UI/Menu"));
        Until(() => Fader == 1f);
        // A second switch asked for once the screen is black is refused.
        Engine.Key(KeyCode.Escape);
        // The count of two loaded scenes shows the refused Escape loaded nothing extra on top of
        // the Menu switch.
        Engine.Run(8);
        Assert.Equal("Menu", Scene);
        Assert.Equal(2, SceneManager.sceneCount);

        OpenLevel(1, 0);
        Click("UI/BackButton", 8);
        Assert.Equal("Menu", Scene);
        // Leaving a level without winning reports a progression end with success=False.
        Saw("[DevToDev] progression_end \"Chapter 1 Level 0\" success=False");
    }

    [Fact]
    public void Job11_UndoTurnsTheLastTurnBackAndIsCounted()
    {
        Launch();
        Tap(6);
        Assert.Equal(180f, Turn(6), 1);
        // Undo turns cell 6 back from 180 to 90 and restores the spill at the inlet; a second Undo
        // with no turn left to undo changes nothing.
        Click("UI/Undo");
        Assert.Equal(90f, Turn(6), 1);
        Assert.Equal(WaterStateEnum.WaterFall, Ends(2).First(e => !e.IsStarter).WaterState);
        Click("UI/Undo");
        Assert.Equal(90f, Turn(6), 1);

        Taps(6, 10);
        Won();
        // The win after one undo reports Undo:1 and no ticks; level 0 earns no stars.
        Saw("earned=Stars:0");
        Saw("spent=Ticks:0,Undo:1");
    }

    [Fact]
    public void Job12_TutorialHintsThePiecesToTurnAndTheMenuHintsInTheFirstSession()
    {
        Launch();
        Transform hint = Find("TutorialManager/TutorialParticles").transform;
        // The hint particles sit one unit right of the piece to turn next (x + 1).
        Assert.Equal(Piece(6).transform.position.x + 1, hint.position.x, 2);
        Material pulse = Piece(6).transform.GetChild(0).GetComponent<MeshRenderer>().material;
        // The piece's pulse lowers _LightAttenuation below 0.8 within 3 s; after the tap it rests
        // at 0.95 and the piece's tutorial animator is off.
        Assert.True(Lowest(3, () => pulse.GetFloat("_LightAttenuation")) < 0.8f);

        Tap(6, 2);
        Assert.Equal(0.95f, pulse.GetFloat("_LightAttenuation"), 3);
        Assert.False(Piece(6).GetComponentInChildren<Board.Shapes.ShapeTutorialAnimator>().enabled);
        // The hint then moves on to cell 10, the other piece this level needs.
        Until(() => Mathf.Abs(Piece(10).transform.position.x + 1 - hint.position.x) < 0.01f);
        Assert.True(Find("TutorialManager").GetComponent<Animation>().isPlaying);

        // Both first-session levels are won and continued, which brings the game to the Menu,
        // where its tutorial animation and the rate title appear.
        Tap(10);
        Won();
        Engine.Run(2.5f);
        Click("GameOverDialog/Continue", 8);
        Taps(6, 6, 10, 14);
        Won();
        Engine.Run(4.5f);
        Click("GameOverDialog/Continue", 8);
        Assert.Equal("Menu", Scene);
        Assert.True(Find("TutorialMenu").GetComponent<Animation>().isPlaying);
        Assert.True(Find("RateGameTitle").activeSelf);
    }

    [Fact]
    public void Job13_MusicButtonTurnsSoundOffAndOnAndTheChoiceIsKept()
    {
        Returning();
        AudioSource music = Find("SoundManager/MusicSource").GetComponent<AudioSource>();
        Engine.Run(3);
        Assert.True(music.isPlaying);
        Assert.Equal("main", music.clip.name);

        Click("MenuButtons/Sound", 6);
        // Turning sound off stores 0 under the "sound" pref, stops the music and shows the
        // "sound2" sprite.
        Assert.Equal(0, PlayerPrefs.GetInt("sound"));
        Assert.False(music.isPlaying);
        Assert.Equal("sound2", Find("MenuButtons/Sound").GetComponent<SpriteRenderer>().sprite.name);

        // A fresh start keeps the music silent because it reads the stored pref; 12 s is allowed
        // for the start.
        World.Start(Data, Cloud);
        Engine.Run(12);
        music = Find("SoundManager/MusicSource").GetComponent<AudioSource>();
        Assert.False(music.isPlaying);
        Assert.Equal("sound2", Find("MenuButtons/Sound").GetComponent<SpriteRenderer>().sprite.name);

        // A second click turns the music back on and shows "sound0"; in a level the water stream
        // plays and a tap plays a clip named "tap…".
        Click("MenuButtons/Sound");
        Assert.True(music.isPlaying);
        Assert.Equal("sound0", Find("MenuButtons/Sound").GetComponent<SpriteRenderer>().sprite.name);
        OpenLevel(0, 0);
        Assert.True(Find("SoundManager/WaterStreamSource").GetComponent<AudioSource>().isPlaying);
        Tap(6, 0.05f);
        Assert.StartsWith("tap", Find("SoundManager/EfxSource").GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void Job14_RateOpensTheConfiguredStoresLink()
    {
        // The store passed at launch decides which rate link is opened, and the URL is printed to
        // the log.
        Returning(0, AppStore.Amazon);
        Click("MenuButtons/Rate");
        Saw("OpenURL: https://www.amazon.com/gp/product/B000000000");
    }

    [Fact]
    public void Job15_CloudSavesShareProgressBetweenTwoInstalls()
    {
        // A paid store is used for the cloud-save flow; Dispose turns it off again.
        PaidStore.On = true;
        // A second install with its own data folder under Data starts with no progress.
        string other = Path.Combine(Data, "other");
        Returning(0, null, other);
        Assert.Null(SaveManager.Instance.ChaptersData);

        // The default install with two chapters saves its progress to the cloud.
        Returning(new[] { P, P }, new[] { O });
        Click("MenuButtons/CloudSaves");

        // The second install's cloud button restores that progress (two chapters, with chapter 1
        // level 0 open) even though each Returning resets the engine, so the Cloud store outlives
        // Engine.Reset.
        Returning(0, null, other);
        Click("MenuButtons/CloudSaves");
        Saw("RestorePurchases started.");
        Assert.Equal(2, SaveManager.Instance.ChaptersData.Count);
        Assert.Equal(P, LevelButton(0, 1).buttonState);
        Assert.Equal(O, LevelButton(1, 0).buttonState);

        // After the first install saves three chapters, the second install gets them at start-up
        // without a click.
        Returning(new[] { P, P }, new[] { P, P }, new[] { O });
        Click("MenuButtons/CloudSaves");

        World.Start(other, Cloud);
        Engine.Run(8);
        Assert.Equal(3, SaveManager.Instance.ChaptersData.Count);
        Assert.Equal(O, Saved(2, 0));
    }

    /// <summary>
    /// First throws if no direct child has that name, so a missing child fails the test at once.
    /// </summary>
    static Transform Child(Transform t, string name) => Enumerable.Range(0, t.childCount).Select(t.GetChild).First(c => c.name == name);
    /// <summary>
    /// The pay buttons are the children of the PayButtons object under the first UnlockButtons
    /// found, indexed in their order.
    /// </summary>
    static Transform PayButton(int i) => Child(UnityEngine.Object.FindObjectOfType<UnlockButtons>().transform, "PayButtons").GetChild(i);
    static string Price(int i) => Child(PayButton(i), "price").GetComponent<TextMesh>().text;
    /// <summary>
    /// A chapter counts as open only when its Levels object is active and its top uses the unlocked
    /// material.
    /// </summary>
    static bool ChapterOpen(int c) => Find($"Chapters/Scrollable/Chapter {c}/Levels").activeSelf
        && Find($"Chapters/Scrollable/Chapter {c}/top").GetComponent<MeshRenderer>().sharedMaterial == Style.chaptersMatTop;

    [Fact]
    public void Job16_LockedChaptersShowDummyPricesAndTheAdsButtonUnlocksThem()
    {
        Returning();
        Assert.True(ChapterOpen(1));
        Assert.False(ChapterOpen(2));
        Assert.True(Find("UnlockButtons").activeSelf);
        // Without a store the row shows fixed prices; the fifth button, priced "0", is the ads
        // button used below.
        Assert.Equal(new[] { "0.99", "1.99", "2.99", "4.99", "0" }, Enumerable.Range(0, 5).Select(Price));
        // Showing the row again while it still fades out leaves it shown.
        Click("MenuButtons/NoAds", 2);
        Click("MenuButtons/NoAds", 0.3f);
        Click("MenuButtons/NoAds", 3);
        Assert.True(PayButton(0).GetComponent<SpriteRenderer>().enabled);

        Click("Chapters/Next", 2);
        Click("Chapters/Next", 2);
        // The first pay button fails with no initialized store, and chapter 2 stays locked.
        Engine.Click(PayButton(0).gameObject);
        Engine.Run(3);
        Saw("BuyProduct FAIL. Not initialized.");
        Assert.False(ChapterOpen(2));

        // The ads button sets the Advertises unlock. After one second the locked material's
        // _TransparencyY.y is mid-animation (between 1 and 15), and the chapter counts as open 3 s
        // later.
        Engine.Click(PayButton(4).gameObject);
        Engine.Run(1);
        Assert.Equal(UnlockType.Advertises, SaveManager.Instance.unlockType);
        Assert.InRange(Style.chaptersMatTopLocked.GetVector("_TransparencyY").y, 1f, 15f);
        Engine.Run(3);
        Assert.True(ChapterOpen(2));
        Assert.True(Find("MenuButtons/NoAds").activeSelf);
    }

    [Fact]
    public void Job16_ThreeTapsOnTheFreeUnlockTargetUnlockAllChapters()
    {
        Returning();
        // Three clicks 0.3 s apart unlock, but the chapter shows as open only after the 6 s of
        // frames that follow.
        for (int i = 0; i < 3; i++) Click("FreeUnlock", 0.3f);
        Assert.False(ChapterOpen(2));
        Engine.Run(6);
        Assert.NotEqual(UnlockType.None, SaveManager.Instance.unlockType);
        Assert.True(ChapterOpen(2));
    }

    [Fact]
    public void Job16_AfterAPurchaseTheRowOffersDonations()
    {
        // With the paid store, button 1 shows 0.99 in USD and buys unlock_chapters_2, which sets
        // the Purchase unlock and reports a real payment.
        PaidStore.On = true;
        Returning();
        Assert.Equal("0.99", Price(1));
        Assert.Equal("USD", Child(PayButton(1), "currency").GetComponent<TextMesh>().text);
        Engine.Click(PayButton(1).gameObject);
        Engine.Run(4);
        Saw("ProcessPurchase: PASS. Product: unlock_chapters_2");
        Saw("[DevToDev] real_payment");
        Assert.Equal(UnlockType.Purchase, SaveManager.Instance.unlockType);
        Assert.True(ChapterOpen(2));

        // On the next start the NoAds button shows "noAds2", and the row it opens offers donations
        // and thanks the buyer after one.
        World.Start(Data, Cloud);
        Engine.Run(8);
        Assert.Equal("noAds2", Find("MenuButtons/NoAds").GetComponent<SpriteRenderer>().sprite.name);
        Click("MenuButtons/NoAds", 2);
        Assert.Equal(SmartLocalization.LanguageManager.Instance.GetTextValue("Donation"), Find("UnlockButtons/Title").GetComponent<TextMesh>().text);
        Engine.Click(PayButton(0).gameObject);
        Engine.Run(1);
        Saw("ProcessPurchase: PASS. Product: donation_1");
        Assert.Equal(SmartLocalization.LanguageManager.Instance.GetTextValue("Thanks"), Find("UnlockButtons/Description").GetComponent<TextMesh>().text);
    }

    [Fact]
    public void Job16_NothingIsLockedOnMiMarket()
    {
        // On MiMarket every chapter is open and the unlock row is hidden.
        Returning(0, AppStore.MiMarket);
        Assert.True(ChapterOpen(2));
        Assert.False(Find("UnlockButtons").activeSelf);
    }

    /// <summary>
    /// The end of each line is trimmed so a trailing carriage return from split Windows line
    /// endings still lets " shown" match.
    /// </summary>
    bool AdShown => log.ToString().Split('\n').Any(l => l.StartsWith("[Ads] interstitial") && l.TrimEnd().EndsWith(" shown"));

    [Fact]
    public void Job17_UnpaidPlayersGetABannerAndALoadedInterstitialBehindTheCommercialBreak()
    {
        // CurrentCulture is set to en-GB for the test and restored in finally, so a failed
        // assertion does not leave it for later tests.
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            Returning(new[] { P, O });
            OpenLevel(0, 0);
            Taps(6, 10);
            Won();
            // The first win loads an interstitial without showing it: no commercial-break text,
            // and Restart is enabled after 2 s.
            Saw("[Ads] interstitial ca-app-pub-0000000000000000/");
            Saw("npa=1");
            Assert.False(Find("UI/CommercialBreak/Text").activeSelf);
            Engine.Run(2);
            Assert.True(Interactable("Restart"));

            // The second win shows the commercial break. The ad is not yet shown 2 s later, while
            // Restart stays disabled. By 5 s the ad has been shown, the break text is gone and
            // Restart works; the banner is placed at Top.
            Click("GameOverDialog/Restart", 6);
            Taps(6, 10);
            Won();
            Assert.True(Find("UI/CommercialBreak/Text").activeSelf);
            Engine.Run(2);
            Assert.False(Interactable("Restart"));
            Assert.False(AdShown);
            Engine.Run(3);
            Assert.True(AdShown);
            Assert.False(Find("UI/CommercialBreak/Text").activeSelf);
            Assert.True(Interactable("Restart"));
            Saw(" shown at Top");
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void Job18_LevelClicksStartsAndLeavingGoToBothAnalytics()
    {
        Returning(new[] { P, O });
        OpenLevel(0, 1);
        Saw("[DevToDev] Click_Level_Button Chapter=0 Level=1");
        Saw("[Firebase Analytics] Buttons click_level_start=level: 1, chapter: 0");
        Saw("[Firebase Analytics] Buttons click_level_start_number=1");
        Saw("[DevToDev] Level_Start Chapter=0 Level=1");
        Saw("[DevToDev] progression_start \"Chapter 0 Level 1\"");
        Saw("[Firebase Analytics] level_start level_number=1");

        Tap(6);
        Click("UI/BackButton", 8);
        Saw("[DevToDev] Click_Back_Button Chapter=0 Level=1");
        // One tap of cell 6 leaves 3 steps to win on chapter 0 level 1, which Job08 wins with four
        // taps.
        Saw("[DevToDev] Level_Lose Chapter=0 Level=1 Steps_to_Win=3");
        Saw("spent=Undo:0");
        Saw("[Firebase Analytics] click_back level_number=1");
    }

    [Fact]
    public void Job19_SeasonsFollowTheDate()
    {
        DateTime d = DateTime.Today;
        // The winter window runs from 10 December to 8 January inclusive; the expected value comes
        // from today's date, so the test checks whichever side applies.
        bool christmas = d >= new DateTime(d.Year, 12, 10) || d < new DateTime(d.Year, 1, 9);
        Launch();
        Assert.Equal(christmas, Style.aqueductMaterial.IsKeywordEnabled("_WINTER_ON"));
        Assert.Equal(!christmas, Style.aqueductMaterial.IsKeywordEnabled("_WINTER_OFF"));
        Assert.Equal(christmas, Find("level_0_0(Clone)/Christmas/Tree").activeSelf);
        Assert.Equal(christmas, Find("level_0_0(Clone)/Snow").GetComponent<ParticleSystem>().isPlaying);
        // Only in winter is the dust's maximum start colour white.
        Assert.Equal(christmas, Find("ConnectionManager/Dust").GetComponent<ParticleSystem>().main.startColor.colorMax == Color.white);
    }

    [Fact]
    public void Job20_FrameRateFollowsTapsAndASlowDeviceLowersTheQuality()
    {
        Launch();
        Tap(6, 0.1f);
        Assert.Equal(60, Application.targetFrameRate);
        // A tap raises the target frame rate to 60, and it falls back to 30 within 3.3 s of the
        // tap.
        Engine.Run(3.2f);
        Assert.Equal(30, Application.targetFrameRate);
        Engine.Run(5);
        Assert.Equal(1, SaveManager.Instance.qualityLevel);
        Assert.Equal(ShadowQuality.All, QualitySettings.shadows);

        // A fresh start with its own folder under Data and 0.06 as World.Start's third argument
        // ends, after 16 s, at quality 0 with shadows off and different aqueduct material values.
        World.Start(Path.Combine(Data, "slow"), Cloud, 0.06f);
        Engine.Run(16);
        Assert.Equal(0, SaveManager.Instance.qualityLevel);
        Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
        Assert.Equal(1.1f, Style.aqueductMaterial.GetFloat("_AO_Strength"), 3);
        Assert.Equal(0.87f, Style.aqueductMaterial.GetFloat("_LightAttenuation"), 3);
    }

    static Touch Finger(float x, float y, float dx, float dy) => new Touch { position = new Vector2(x, y), deltaPosition = new Vector2(dx, dy) };

    [Fact]
    public void Job21_PinchZoomsAndDragPansWithinBounds()
    {
        Launch();
        Camera camera = Camera.main;
        float size = camera.GetComponent<CameraMan>().currentOrtSize;
        Vector3 start = camera.transform.localPosition;

        // The two fingers at 700 and 1300 with deltas -200 and +200 were at 900 and 1100 a frame
        // earlier, so their gap grows from 200 to 600 px and the orthographic size drops by 1.
        Engine.Touches(Finger(700, 540, -200, 0), Finger(1300, 540, 200, 0));
        Engine.Step();
        Assert.Equal(size - 1, camera.orthographicSize, 3);
        // The reverse move closes the gap from 600 to 200 px, and the size ends 0.5 above the
        // start, 1.5 above the frame before.
        Engine.Touches(Finger(900, 540, 200, 0), Finger(1100, 540, -200, 0));
        Engine.Step();
        Assert.Equal(size + 0.5f, camera.orthographicSize, 3);

        // A 5 px single-finger move leaves the camera where it was.
        Engine.Touches(Finger(900, 540, 5, 5));
        Engine.Step();
        Assert.Equal(start, camera.transform.localPosition);
        // A 600 px drag up and right moves the camera by exactly one unit down and left.
        Engine.Touches(Finger(900, 540, 600, 600));
        Engine.Step();
        Assert.Equal(start.x - 1, camera.transform.localPosition.x, 3);
        Assert.Equal(start.y - 1, camera.transform.localPosition.y, 3);
    }

    [Fact]
    public void Job22_ProgressIsSavedAndReadBackAndDeleteAllSavesStartsOver()
    {
        Launch();
        Taps(6, 10);
        Won();
        // The save file is named Tags.SAVE_NAME plus ".sav" in the data folder.
        Assert.True(File.Exists(Path.Combine(Data, Tags.SAVE_NAME + ".sav")));

        World.Start(Data, Cloud);
        Engine.Run(8);
        Assert.Equal(new[] { P, O }, SaveManager.Instance.ChaptersData[0].LevelsState);
        Assert.False(SaveManager.Instance.FirstStart);
        Assert.Equal(2, SaveManager.Instance.SessionsCount);

        // DeleteAllSaves removes the file, and the next start is a first launch again: level
        // scene, no chapters, session 1.
        Assert.True(SaveManager.Instance.DeleteAllSaves());
        Assert.False(File.Exists(Path.Combine(Data, Tags.SAVE_NAME + ".sav")));
        World.Start(Data, Cloud);
        Engine.Run(8);
        Assert.Equal("LevelScene", Scene);
        Assert.Null(SaveManager.Instance.ChaptersData);
        Assert.Equal(1, SaveManager.Instance.SessionsCount);
    }

    [Fact]
    public void Job23_BoardManagersAuthoringCallsWorkOnALoadedBoard()
    {
        Launch();
        BoardManager board = BoardManager.Instance;
        // On the first level the board needs 2 turns at start and 1 after the tap on cell 6, and
        // its hint moves from cell 6 to cell 10.
        Assert.Equal(2, board.HowMuchStepsLeftToWin());
        Assert.Same(board.boardCellList[6].transform, board.GetNextSectionForHint());
        Tap(6);
        Assert.Equal(1, board.HowMuchStepsLeftToWin());
        Assert.Same(board.boardCellList[10].transform, board.GetNextSectionForHint());

        LevelScriptableObject saved = board.SaveToScriptableObj();
        Assert.Equal(16, saved.LevelGrid.Count);
        // The saved grid keeps 16 cells, and cell 6 is saved at (0, 0, 1) as a Straight.
        Assert.Equal(new Vector3(0, 0, 1), saved.LevelGrid[6].Position);
        Assert.Equal(ShapeTypeEnum.Straight, saved.LevelGrid[6].ShapeType);
        Assert.Equal(LinkTypeEnum.In, saved.LevelGrid[2].LinkType);

        // NormalizeCellsRotation snaps each cell to the nearest multiple of 90 degrees: 277
        // becomes 270 and 89.9 becomes 90.
        board.boardCellList[9].transform.localEulerAngles = new Vector3(0, 277, 0);
        board.boardCellList[8].transform.localEulerAngles = new Vector3(0, 89.9f, 0);
        board.NormalizeCellsRotation();
        Assert.Equal(270f, board.boardCellList[9].transform.localEulerAngles.y, 2);
        Assert.Equal(90f, board.boardCellList[8].transform.localEulerAngles.y, 2);

        // UpdateCell replaces cell 6's object; the old object counts as destroyed after one frame.
        GameObject old = board.boardCellList[6];
        board.UpdateCell(old.GetComponent<Cell>());
        Engine.Step();
        Assert.False(old);
        // The new cell sits at local (-0.25, 0, 0.75), while saving still gives Position (0, 0,
        // 1), so the saved position differs from the local one.
        Assert.Equal(new Vector3(-0.25f, 0, 0.75f), board.boardCellList[6].transform.localPosition);
        Assert.Equal(ShapeTypeEnum.Straight, board.boardCellList[6].GetComponentInChildren<Shape>().ShapeType);
        saved = board.SaveToScriptableObj();
        Assert.Equal(ShapeTypeEnum.Straight, saved.LevelGrid[6].ShapeType);
        Assert.Equal(new Vector3(0, 0, 1), saved.LevelGrid[6].Position);

        // RandomizeCells keeps every cell at a multiple of 90 degrees.
        board.RandomizeCells();
        Assert.All(board.boardHolder.GetComponentsInChildren<Cell>(), c => Assert.Equal(0f, c.transform.eulerAngles.y % 90, 2));

        board.ClearAllCells();
        Assert.All(board.boardCellList, c => Assert.Null(c.GetComponentInChildren<AbstractShape>()));

        // GenerateBoard builds 16 empty cells under boardHolder; the count is checked after one
        // frame.
        board.GenerateBoard();
        Engine.Step();
        Assert.Equal(16, board.boardCellList.Count);
        Assert.Equal(16, board.boardHolder.childCount);
        Assert.All(board.boardCellList, c => Assert.Equal(ShapeTypeEnum.Empty, c.GetComponent<AbstractCell>().ShapeType));
    }

    [Fact]
    public void Job24_MenuSceneHelpersMergeSpawnHideAndAnimate()
    {
        Returning();
        GameObject land = Find("Land");
        // Land has a 12-vertex merged mesh, and Rock 0's own renderer is off.
        Assert.Equal(12, land.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Assert.False(Find("Land/Rock 0").GetComponent<MeshRenderer>().enabled);
        Assert.False(Find("DebugLabel").activeSelf);
        Assert.Equal("Bird(Clone)", Find("BirdSpawner").transform.GetChild(0).name);
        Assert.NotNull(Find("Hills").GetComponent<MeshRenderer>().additionalVertexStreams);
        Assert.True(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_ON"));
        Material water = Find("Water").GetComponent<MeshRenderer>().sharedMaterial;
        Vector4 waves = water.GetVector("_WaveOffset");
        Quaternion mill = Find("Watermill").transform.rotation;
        Engine.Run(1);
        Assert.NotEqual(waves, water.GetVector("_WaveOffset"));
        Assert.NotEqual(mill, Find("Watermill").transform.rotation);

        // A sheep that may not walk turns with pauses, however long it stands.
        Transform sheep = Find("Sheep").transform;
        sheep.GetComponent<SheepBehaviour>().canWalk = false;
        Engine.Run(150);
        int turning = 0;
        // At most 450 of the 600 frames may change the sheep's z angle, so at least a quarter of
        // them are still.
        for (int i = 0; i < 600; i++)
        {
            float z = sheep.localEulerAngles.z;
            Engine.Step();
            if (z != sheep.localEulerAngles.z) turning++;
        }
        Assert.InRange(turning, 0, 450);
    }

    [Fact]
    public void Job24_LevelSceneryBatchesTheBoardAndAnswersTheWin()
    {
        Launch();
        GameObject holder = Find("Board(Clone)");
        // The board holder's mesh has exactly as many vertices as all the piece meshes together,
        // and a piece's own renderer is off.
        Assert.Equal(holder.GetComponentsInChildren<Board.Shapes.ShapeMesh>().Sum(s => s.meshFilter.sharedMesh.vertexCount), holder.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Assert.False(Piece(6).transform.GetChild(0).GetComponent<MeshRenderer>().enabled);
        Assert.False(Find("level_0_0(Clone)/Bridge").transform.GetChild(0).gameObject.activeSelf);
        var outlet = Find("level_0_0(Clone)/AqueductOut/water").GetComponent<Water.WaterMeshAnim>();
        float level = outlet.waterLevelPerConnector.Max();

        Taps(6, 10);
        Won();
        Assert.True(Find("level_0_0(Clone)/Mill").GetComponent<Animation>().isPlaying);
        Assert.True(Find("level_0_0(Clone)/Hill").GetComponent<Animation>().isPlaying);
        Engine.Run(3);
        // After the win the mill and hill animations play, and within 3 s the outlet's highest
        // water level rises above its starting value.
        Assert.True(outlet.waterLevelPerConnector.Max() > level);
    }

}
