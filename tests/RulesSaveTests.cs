// Tests of the progress rules: SaveManager's unlocking and clamps, the save file, and the cloud merge and conflict choice.
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class RulesSaveTests : Rules
{
    /// <summary>
    /// The cloud slot file inside the test's cloud folder.
    /// </summary>
    string Slot => Path.Combine(Cloud, "GPGS.slot");

    void WriteSlot(string progress, string unmerged = null)
    {
        Directory.CreateDirectory(Cloud);
        // A slot is a line "1" followed by the JSON progress. The unmerged copy goes to a separate
        // file with no header line and drives the conflict choice.
        File.WriteAllText(Slot, "1\n" + JsonHelper.ToJson(Progress(progress)), Encoding.ASCII);
        if (unmerged != null) File.WriteAllText(Path.Combine(Cloud, "GPGS.unmerged"), JsonHelper.ToJson(Progress(unmerged)), Encoding.ASCII);
    }

    string ReadSlot()
    {
        if (!File.Exists(Slot)) return null;
        string text = File.ReadAllText(Slot, Encoding.ASCII);
        // Skips the header line. With no newline, IndexOf gives -1 and the whole text is parsed.
        return Text(JsonHelper.FromJson<LevelsData>(text.Substring(text.IndexOf('\n') + 1)));
    }

    static string Saved() => Text(SaveManager.Instance.ChaptersData);

    static void Back()
    {
        // Waits for the game-over dialog, then gives the Menu eight seconds to load after Back.
        Engine.Run(4);
        Click("GameOverDialog/Back", 8);
    }

    [Fact]
    public void WinsOpenTheNextLevelOrChapterOnlyAtTheFrontOfProgress()
    {
        // The first launch opens level 0_0 with nothing saved.
        Launch();
        Assert.Null(SaveManager.Instance.ChaptersData);
        Tap(6, 1, 1);
        Tap(10, 1, 3);
        // Winning 0_0 sets its state and opens level 0_1.
        Assert.Equal("0 4", Saved());

        Back();
        Play(0, 1);
        Tap(6, 2);
        Tap(10);
        Tap(14, 1, 3);
        // Winning 0_1, the last level of chapter 0, opens chapter 1.
        Assert.Equal("0 3|4", Saved());

        // Replays behind the front change the level's state and open nothing.
        Back();
        Play(0, 1);
        Tap(9, 4);
        Tap(6, 2);
        Tap(10);
        Tap(14, 1, 3);
        // Decoy turns lower 0_1's result from 3 to 1, and chapter 1 is left as it was.
        Assert.Equal("0 1|4", Saved());
        Back();
        Play(0, 0);
        Tap(6, 1, 1);
        Tap(10, 1, 3);
        Assert.Equal("0 1|4", Saved());

        // The chapter number is clamped to the chapters there are, on write and on read.
        SaveManager.Instance.CurrentChapterNum = 7;
        // 7 is clamped to 2, the last chapter index, before it is stored.
        Assert.Equal(2, PlayerPrefs.GetInt("chapter"));
        PlayerPrefs.SetInt("chapter", -1);
        // A stored -1 reads back as 0.
        Assert.Equal(0, SaveManager.Instance.CurrentChapterNum);
    }

    [Fact]
    public void ProgressSurvivesTheSaveFileAndItsLastLevelReadsOpen()
    {
        Launch();
        // Progress and a chapter name are saved, then read back on the next launch.
        SaveManager.Instance.ChaptersData = Progress("3 2|1 4");
        SaveManager.Instance.ChaptersData[1].name = "second";
        SaveManager.Instance.SaveGame();
        Launch();
        Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("3 2|1 4", Saved());
        Assert.Equal("second", SaveManager.Instance.ChaptersData[1].name);
        Assert.Equal(LevelStateEnum.TwoStars, Find("Chapters/Scrollable/Chapter 0/Levels/Level 1").GetComponent<MenuLevelButton>().buttonState);

        // A last level saved as -1 comes back as 4 after the relaunch.
        SaveManager.Instance.ChaptersData = Progress("3 2|1 -1");
        SaveManager.Instance.SaveGame();
        Launch();
        Assert.Equal("3 2|1 4", Saved());

        // An unreadable save file reads as no progress.
        File.WriteAllText(Path.Combine(Data, Tags.SAVE_NAME + ".sav"), "not a save");
        Launch();
        Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Null(SaveManager.Instance.ChaptersData);

        // True when saves were deleted, false when none were left. With no saves, the launch goes
        // to LevelScene instead of the Menu.
        Assert.True(SaveManager.Instance.DeleteAllSaves());
        Assert.False(SaveManager.Instance.DeleteAllSaves());
        Launch();
        Assert.Null(SaveManager.Instance.ChaptersData);
        Assert.Equal("LevelScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    // Sign-in from the Cloud saves button; the slot is read and merged with the local progress.
    [Theory]
    [InlineData("0 4", null, "0 4", "0 4", 1)]
    [InlineData(null, "0 4", "0 4", "0 4", 0)]
    [InlineData("0 4", "0 0|4", "0 0|4", "0 0|4", 0)]
    [InlineData("0 0|4", "0 4", "0 0|4", "0 0|4", 0)]
    [InlineData("4", "0 4", "0 4", "0 4", 0)]
    [InlineData("0 4", "4", "0 4", "0 4", 0)]
    [InlineData("0 4", "3 4", "0 4", "3 4", 0)]
    public void CloudMergeKeepsTheFurtherProgress(string local, string cloud, string localAfter, string cloudAfter, int firstTimeAfter)
    {
        // A null cloud means no slot file exists.
        if (cloud != null) WriteSlot(cloud);
        Menu(local);
        Click("MenuButtons/CloudSaves");
        Assert.Equal(localAfter, Saved());
        // The local save file holds the merged progress too.
        Assert.Equal(localAfter, Text((SaveGameSystem.LoadGame(Tags.SAVE_NAME) as Saves)?.ChaptersData));
        // In the last row the slot keeps its own "3 4" while local stays "0 4".
        Assert.Equal(cloudAfter, ReadSlot());
        // Stays 1 only when no slot existed to read.
        Assert.Equal(firstTimeAfter, PlayerPrefs.GetInt("IsFirstTimeGPGS"));
        var first = Progress(localAfter)[0].LevelsState;
        // Level 1's button shows the merged state, or Locked when chapter 0 has a single level.
        Assert.Equal(first.Count > 1 ? first[1] : L, Find("Chapters/Scrollable/Chapter 0/Levels/Level 1").GetComponent<MenuLevelButton>().buttonState);

        // A later launch signs in by itself once a filled slot was read.
        File.Delete(Slot);
        Launch();
        // The slot is rewritten only when a filled slot was read before.
        Assert.Equal(firstTimeAfter == 0 ? localAfter : null, ReadSlot());
    }

    [Theory]
    [InlineData("0 4", "0 0|4", "0 0|4")]
    [InlineData("0 0|4", "0 4", "0 0|4")]
    [InlineData("4", "0 0 4", "4")]
    public void ACloudConflictKeepsTheCopyWithMoreChapters(string original, string unmerged, string kept)
    {
        // Original and unmerged copies conflict. "4" against "0 0 4" are both one chapter, and the
        // original is kept.
        WriteSlot(original, unmerged);
        Menu();
        Click("MenuButtons/CloudSaves");
        Assert.Equal(kept, Saved());
    }
}
