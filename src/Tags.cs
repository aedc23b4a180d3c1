/// <summary>
/// Collects the game's shared string names in one place: scene names, several lookup keys and named
/// stored values. The const entries are fixed at compile time. The static string entries below are
/// ordinary mutable fields, so any code that reassigns one changes the key for every later reader.
/// </summary>
public static class Tags
{
    public const string SCENE_GENERATION_ROOM = "demoscene";
    public const string SCENE_ICON_ROOM = "iconscene";
    public const string SCENE_MENU = "Menu";
    public const string SCENE_GAME = "LevelScene";
    public const string LANG_LOOSE = "GameLoose";
    public const string LANG_WIN = "GameWin";
    public const string LANG_LEVEL = "Level";
    public const string TUTORIAL = "tutorial";

    public const string SOUND_ON = "sound";

    /// <summary>
    /// Unlike the constants above, these fields can be changed at run time.
    /// </summary>
    public static string CURRENT_LEVEL = "Current level";
    public static string CURRENT_CHAPTER = "Current chapter";
    public static string SAVED_LEVEL = "Saved Level";
    public static string FIRST_START = "First Start";
    public static string FIRST_START_SECOND_LEVEL = "First Start Second Level";
    public static string FIRST_DEATH = "First Death";
    public static string SESSIONS_COUNT = "Session count";
    public static string GAME_PASSED = "Game passed";
    public static string MAX_LEVEL_NUM = "Max level number";
    public static string STARS_AMOUNT = "Stars Amount";
    public static string QUALITY_LEVEL = "QualityLevel";
    public static string UNLOCK_TYPE = "UnlockType";
    public static string LOCK_FROM = "LockLevelsFrom";
    public static string NO_ADS = "no ad";

    public static string SAVE_NAME = "aq_save";

}
