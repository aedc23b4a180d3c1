// Tests of the rules the jobs rest on: the water path, the game modes, the board's hint and the dialog text.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public abstract class Rules : Play
{
    protected const LevelStateEnum O = LevelStateEnum.Open, P = LevelStateEnum.Passed, L = LevelStateEnum.Locked;

    // Progress written as text: chapters split by '|', each a list of LevelStateEnum values, e.g. "0 4|4".
    protected static List<LevelsData> Progress(string text)
    {
        return text == null ? null : text.Split('|')
            .Select(c => new LevelsData { LevelsState = c.Split(' ').Select(s => (LevelStateEnum)int.Parse(s)).ToList() }).ToList();
    }

    protected static string Text(List<LevelsData> progress)
    {
        return progress == null ? null : string.Join("|", progress.Select(c => string.Join(" ", c.LevelsState.Select(s => (int)s))));
    }

    // A later launch (the Menu opens) on a data folder holding this progress and unlock type.
    protected void Menu(string progress = null, UnlockType unlock = UnlockType.None)
    {
        Engine.Reset(Data);
        PlayerPrefs.SetInt(Tags.FIRST_START, 0);
        PlayerPrefs.SetInt(Tags.UNLOCK_TYPE, (int)unlock);
        if (progress != null) SaveGameSystem.SaveGame(new Saves { ChaptersData = Progress(progress) }, Tags.SAVE_NAME);
        Launch();
    }

    // From the Menu: scrolls to the chapter, clicks the level's button and runs until the sky clears.
    protected static void Play(int chapter, int level)
    {
        for (int i = 0; i < chapter; i++) Click("Chapters/Next", 1.5f);
        Click("Chapters/Scrollable/Chapter " + chapter + "/Levels/Level " + level, 0);
        for (int i = 0; i < 1200 && !(GameManager.Instance != null && GameManager.Instance.gameRunning); i++) Engine.Step();
        Assert.True(GameManager.Instance.gameRunning, "level " + chapter + "_" + level + " did not start");
    }

    // Taps the piece in board cell `cell` (the cell's index in the level data), waiting out each turn.
    protected static void Tap(int cell, int times = 1, float wait = 0.5f)
    {
        for (int i = 0; i < times; i++)
        {
            Engine.Click(Board(cell).GetComponentInChildren<ShapeClick>().gameObject);
            Engine.Run(wait);
        }
    }

    protected static GameObject Board(int cell) => BoardManager.Instance.boardCellList[cell];

    protected static string Water(int cell)
    {
        return string.Join(",", Board(cell).GetComponentsInChildren<ModuleConnector>().Select(c => c.WaterState switch
        {
            WaterStateEnum.WaterTurnOn => c.IsValve ? "valve" : "on",
            WaterStateEnum.WaterFall => "fall",
            _ => "off"
        }));
    }

    protected static string DialogText(string child) => Find("GameOverDialog/" + child).GetComponent<Text>().text;
}

public class RulesTests : Rules
{
    // Level 0_0 (first launch): inlet cell 2, pieces 6, 10, 9, outlet cell 13.
    [Fact]
    public void WaterFollowsJoinedEndsSpillsAtOpenEndsAndDrainsWhenTheChainBreaks()
    {
        Launch();
        Assert.Equal("on,fall", Water(2));
        Assert.Equal("off,off", Water(6));
        Assert.False(ConnectionManager.Instance.FindFinalModule());

        Tap(6, 1, 1);
        Assert.Equal("on,on", Water(2));
        Assert.Equal("fall,valve", Water(6));

        Tap(6, 1, 0.05f);
        Assert.Equal("on,fall", Water(2));
        Assert.Equal("off,off", Water(6));
        Engine.Run(0.5f);
        Assert.Equal("off,off", Water(6));
        Assert.Equal("off,off", Water(10));

        Tap(6);
        Tap(10, 1, 2);
        Assert.Equal("valve,on", Water(6));
        Assert.Equal("valve,on", Water(10));
        Assert.Equal("on,valve", Water(9));
        Assert.Equal("valve,on", Water(13));
        Assert.True(ConnectionManager.Instance.FindFinalModule());
        Assert.True(GameManager.Instance.WinGame);
    }

    // Level 0_1 (LimitedSteps, 11): cells 9 and 13 are decoys off the water's way; 6, 6, 10, 14 win.
    [Theory]
    [InlineData(0, LevelStateEnum.ThreeStars)]
    [InlineData(3, LevelStateEnum.TwoStars)]
    [InlineData(4, LevelStateEnum.OneStar)]
    public void StepsLeftGiveTheStars(int decoyTurns, LevelStateEnum stars)
    {
        Menu("0 4");
        Play(0, 1);
        Tap(9, decoyTurns);
        Tap(6, 2);
        Tap(10);
        Tap(14, 1, 3);
        Assert.True(GameManager.Instance.WinGame);
        Assert.Equal(7 - decoyTurns, GameManager.Instance.gameModeManager.GetMax());
        Assert.Equal(stars, SaveManager.Instance.ChaptersData[0].LevelsState[1]);
    }

    [Fact]
    public void AnUndoGivesTheStepBackOnceAndRunningOutOfStepsLoses()
    {
        Menu("0 4");
        Play(0, 1);
        GameModeManager modes = GameManager.Instance.gameModeManager;
        Transform piece = Board(6).transform.GetChild(0);
        Tap(6);
        Assert.Equal(10, modes.GetMax());
        Click("UI/Undo", 0.5f);
        Click("UI/Undo", 0.5f);
        Assert.Equal(11, modes.GetMax());
        Assert.Equal(1, modes.undoCounter);
        Assert.Equal(180, (int)System.Math.Round(piece.eulerAngles.y));

        Tap(9, 10);
        Assert.True(GameManager.Instance.gameRunning);
        Tap(9, 1, 4);
        Assert.False(GameManager.Instance.gameRunning);
        Assert.False(GameManager.Instance.WinGame);
        Assert.Equal("Out of luck", DialogText("Title"));
        Assert.Equal("I - Level 2", DialogText("ChapterAndLevel"));
        Assert.Equal("0 4", Text(SaveManager.Instance.ChaptersData));
    }

    // Level 1_0 (LimitedWater, 30): a waterfall runs from the start; 9 once and 10 three times win.
    [Theory]
    [InlineData(9, 12, LevelStateEnum.ThreeStars)]
    [InlineData(12, 6, LevelStateEnum.TwoStars)]
    [InlineData(12.5f, 5, LevelStateEnum.OneStar)]
    public void WaterLeftGivesTheStars(float wait, int left, LevelStateEnum stars)
    {
        Menu("0 0|4");
        Play(1, 0);
        Engine.Run(wait);
        Tap(9);
        Tap(10, 3);
        Engine.Run(3);
        Assert.True(GameManager.Instance.WinGame);
        Assert.Equal(left, GameManager.Instance.gameModeManager.GetMax());
        Assert.Equal(stars, SaveManager.Instance.ChaptersData[1].LevelsState[0]);
    }

    [Fact]
    public void RunningOutOfWaterLosesAndDrainsTheBoard()
    {
        Menu("0 0|4");
        Play(1, 0);
        Engine.Run(2);
        Assert.Equal("fall,valve", Water(10));
        Engine.Run(12);
        Assert.True(GameManager.Instance.gameRunning);
        Engine.Run(3);
        Assert.False(GameManager.Instance.gameRunning);
        Assert.Equal(0, GameManager.Instance.gameModeManager.GetMax());
        Assert.Equal("II - Level 1", DialogText("ChapterAndLevel"));
        foreach (int cell in new[] { 2, 6, 10 })
        {
            Assert.Equal("off,off", Water(cell));
        }
    }

    // Level 0_1 solution: corner 6 at 0, straights 10 at 180 and 14 at 0; decoys 9 and 13 are not in it.
    [Fact]
    public void StepsLeftAndHintCompareThePiecesWithTheSolution()
    {
        Menu("0 4");
        Play(0, 1);
        BoardManager board = BoardManager.Instance;
        // Corner 6 at 180 against 0 needs two turns; straights 10 and 14 one each.
        Assert.Equal(4, board.HowMuchStepsLeftToWin());
        Assert.Equal("Cell(Clone)6", board.GetNextSectionForHint().name);

        Tap(14, 3);
        Tap(9);
        Assert.Equal(3, board.HowMuchStepsLeftToWin());
        Tap(6);
        Assert.Equal(2, board.HowMuchStepsLeftToWin());
        Tap(6);
        Assert.Equal(1, board.HowMuchStepsLeftToWin());
        Assert.Equal("Cell(Clone)10", board.GetNextSectionForHint().name);
        // Corner 6 reading just below 360 against 0 is aligned for both.
        Board(6).transform.GetChild(0).eulerAngles = new Vector3(0, 359.8f, 0);
        Assert.Equal(1, board.HowMuchStepsLeftToWin());
        Assert.Equal("Cell(Clone)10", board.GetNextSectionForHint().name);

        // Straight 14 at 180 costs no step and needs no hint.
        Tap(10, 1, 3);
        Assert.Equal(0, board.HowMuchStepsLeftToWin());
        Assert.Null(board.GetNextSectionForHint());
    }

    [Fact]
    public void TheDialogWritesTheChapterInRomanNumbers()
    {
        Launch();
        GameOverDialog dialog = Find("GameOverDialog").GetComponent<GameOverDialog>();
        var expected = new Dictionary<int, string> { { 0, "I" }, { 3, "IV" }, { 8, "IX" }, { 13, "XIV" }, { 48, "XLIX" }, { 1993, "MCMXCIV" } };
        foreach (var pair in expected)
        {
            dialog.ShowLooseDialog(pair.Key, 4);
            Assert.Equal(pair.Value + " - Level 5", DialogText("ChapterAndLevel"));
        }
    }
}
