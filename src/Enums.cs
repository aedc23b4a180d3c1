/*
 * The game's enumerations. Level data and saves store them as numbers, so members keep their order.
 */

/// <summary>
/// The piece in a cell; Empty means none.
/// </summary>
public enum ShapeTypeEnum
{
    Empty,
    Corner,
    Straight,
    Tee,
    CornerFixed,
    StraightFixed,
    TeeFixed
}

/// <summary>
/// Normal is an ordinary board cell, In the inlet (starter end), Out the outlet (final end); a piece
/// on a NONE cell never turns.
/// </summary>
public enum LinkTypeEnum
{
    Normal,
    In,
    Out,
    NONE
}

/// <summary>
/// A player's turn or an undo turn.
/// </summary>
public enum RotationType
{
    COMMON,
    UNDO
}

public enum WaterStateEnum
{
    WaterTurnOff,
    WaterTurnOn,
    WaterFall
}

/// <summary>
/// Slot of a connector in the water mesh tables, named by the quarter turn of its side from +z:
/// R0 +z, R90 +x, R180 -z, R270 -x for a piece at rotation 0.
/// </summary>
public enum ModuleConnectorType
{
    R0,
    R90,
    R180,
    R270
}

public enum AudioClipEnum
{
    AqueductTap,
    AqFinishRotate,
    WaterFallIn,
    WaterFallOut,
    WaterMill,
    WaterStreamIn,
    GameMusic,
    MenuMusic,
    CloudsIn,
    WinGame,
    FirstStar,
    SecondStar,
    ThirdStar
}

public enum AudioFade
{
    FadeIn,
    FadeOut
}

public enum GameModesEnum
{
    Simple,
    LimitedSteps,
    LimitedWater
}

/// <summary>
/// A level's saved state; the star states' values are their star counts, and playable states are
/// not negative.
/// </summary>
public enum LevelStateEnum
{
    Locked = -1,
    Passed = 0,
    OneStar = 1,
    TwoStars = 2,
    ThreeStars = 3,
    Open = 4
}

public enum UnlockType
{
    None = 0,
    Advertises,
    Purchase
}

public enum ChapterState
{
    Open,
    Locked
}

public enum Seasons
{
    None,
    Normal,
    Halloween,
    Christmas,
    Winter
}
