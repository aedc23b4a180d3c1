/*
 * Keeps the player's progress. Per-chapter level states are loaded from the save file in Awake,
 * changed by SaveCurrentLevel as levels are finished, and written back whole through
 * SaveGameSystem. Small settings (first start, session count, current chapter, unlock type,
 * quality level) live in PlayerPrefs. ChaptersData stays null until a save file exists or the
 * first level result is saved, so LevelsData and GetLevelDataByChapter return null in that case.
 * The chapter index is clamped against LevelLoader's chapter count, so LevelLoader.Instance must
 * exist whenever it is read or written.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serializable wrapper handed to SaveGameSystem; only the chapter list is stored, one LevelsData
/// per unlocked chapter.
/// </summary>
[System.Serializable]
public class Saves : SaveGame
{
    public List<LevelsData> ChaptersData;
}

public class SaveManager : MonoBehaviour
{
    public static SaveManager Instance;

    [SerializeField]
    public bool debug;

    public bool FirstStart
    {
        // Reads as true when the key has never been written, so a fresh install counts as a first
        // start until SceneController sets it false.
        get => PlayerPrefs.GetInt(Tags.FIRST_START, 1) == 1;
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt(Tags.FIRST_START, 1);
            }
            else
            {
                PlayerPrefs.SetInt(Tags.FIRST_START, 0);
            }
        }
    }

    public int SessionsCount
    {
        get => PlayerPrefs.GetInt(Tags.SESSIONS_COUNT, 0);
        set => PlayerPrefs.SetInt(Tags.SESSIONS_COUNT, value);
    }
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
            Destroy(gameObject);

        // Runs in Awake so saved progress is in place before other objects read it in their Start.
        InitChaptersData();
    }
    void Start()
    {
    }

    public int CurrentChapterNum
    {
        // Clamped on both read and write: with 5 chapters, storing 7 keeps 4, and a stored -1
        // reads as 0.
        get => Mathf.Clamp(PlayerPrefs.GetInt("chapter", 0), 0, LevelLoader.Instance.TotalChaptersCount - 1);
        set => PlayerPrefs.SetInt("chapter", Mathf.Clamp(value, 0, LevelLoader.Instance.TotalChaptersCount - 1));
    }

    public List<LevelsData> ChaptersData { get; set; }

    public LevelsData LevelsData
    {
        get
        {
            if (ChaptersData == null)
                return null;
            else
                return ChaptersData[CurrentChapterNum];
        }
    }

    public UnlockType unlockType
    {
        get => (UnlockType)PlayerPrefs.GetInt(Tags.UNLOCK_TYPE, 0);
        set => PlayerPrefs.SetInt(Tags.UNLOCK_TYPE, (int)value);
    }

    public int qualityLevel
    {
        get
        {
            // -1 means no choice has been saved yet; Style.UpdateQualitySettings leaves the
            // current settings untouched for it.
            return PlayerPrefs.GetInt(Tags.QUALITY_LEVEL, -1);
        }
        set
        {
            PlayerPrefs.SetInt(Tags.QUALITY_LEVEL, value);
        }
    }

    public LevelsData GetLevelDataByChapter(int chapterNumber)
    {
        // Returns null when no progress is loaded or when the chapter is not unlocked yet, meaning
        // its index is past the end of the list.
        if (ChaptersData != null && ChaptersData.Count > chapterNumber)
        {
            return ChaptersData[chapterNumber];
        }
        return null;
    }

    public void SaveCurrentLevel(LevelStateEnum state)
    {
        // Generation rooms never touch saved progress.
        if (GameManager.Instance.IsGenerationRoom)
        {
            return;
        }

        Saves saves = new Saves();

        LevelLoader loader = LevelLoader.Instance;

        // Nothing is saved yet, so the list starts with one chapter whose first level is open.
        if (ChaptersData == null)
        {
            ChaptersData = new List<LevelsData>();
            LevelsData levelsData = new LevelsData();
            ChaptersData.Add(levelsData);
            ChaptersData[CurrentChapterNum].LevelsState = new List<LevelStateEnum>();
            ChaptersData[CurrentChapterNum].LevelsState.Add(LevelStateEnum.Open);
        }

        // Clamped to the chapter's configured level range, e.g. 0 to 11 for a 12-level chapter.
        int levelNum = Mathf.Clamp(loader.LevelNumber, 0, loader.chaptersScriptableObj.Chapters[CurrentChapterNum].levelsCount - 1);
        ChaptersData[CurrentChapterNum].LevelsState[levelNum] = state;

        // Unlock step. Finishing the last level of the newest chapter appends a new chapter with
        // its first level open. Otherwise, finishing the newest unlocked level of a chapter
        // appends an open entry for the next level: a LevelsState of 3 entries with level 2 saved
        // grows to 4 entries with level 3 open. Replaying older levels adds nothing.
        if (loader.IsLastLevelAtChapter && CurrentChapterNum == ChaptersData.Count - 1)
        {
            //Added new chapter because last level in chapter and opens new chapter
            LevelsData levelsData = new LevelsData();
            ChaptersData.Add(levelsData);
            ChaptersData[CurrentChapterNum + 1].LevelsState = new List<LevelStateEnum>();
            ChaptersData[CurrentChapterNum + 1].LevelsState.Add(LevelStateEnum.Open);
        }
        else if (LevelLoader.Instance.LevelNumber == ChaptersData[CurrentChapterNum].LevelsState.Count - 1 && !loader.IsLastLevelAtChapter)
        {
            //New level opens
            ChaptersData[CurrentChapterNum].LevelsState.Add(LevelStateEnum.Open);
        }

        // The whole chapter list is written every time, not only the changed level.
        saves.ChaptersData = ChaptersData;

        SaveGameSystem.SaveGame(saves, Tags.SAVE_NAME);
    }

    private Saves LoadGame()
    {
        return SaveGameSystem.LoadGame(Tags.SAVE_NAME) as Saves;
    }

    public void SaveGame()
    {
        var saves = new Saves
        {
            ChaptersData = ChaptersData,
        };
        SaveGameSystem.SaveGame(saves, Tags.SAVE_NAME);
    }

    public bool DeleteAllSaves()
    {
        // Clears the save file and every PlayerPrefs key, including sound, chapter, session and
        // first-start values; the returned flag reflects only the file deletion.
        bool result = SaveGameSystem.DeleteSaveGame(Tags.SAVE_NAME);
        PlayerPrefs.DeleteAll();
        return result;
    }

    private void InitChaptersData()
    {
        Saves chaptersData = LoadGame();
        // With no save file, ChaptersData stays null until the first SaveCurrentLevel.
        if (chaptersData != null)
        {
            ChaptersData = chaptersData.ChaptersData;
            PreventMistakenLockedLevels(ChaptersData);
        }
    }

    void PreventMistakenLockedLevels(List<LevelsData> levels)
    {
        // After loading, forces the last entry of the newest chapter to Open, so the furthest
        // unlocked level is playable whatever state was stored for it.
        var lastLevelData = levels[levels.Count - 1];

        if (lastLevelData.LevelsState[lastLevelData.LevelsState.Count - 1] != LevelStateEnum.Open)
        {
            lastLevelData.LevelsState[lastLevelData.LevelsState.Count - 1] = LevelStateEnum.Open;
        }
    }

    public delegate void SaveInitializedDelegate();
}
