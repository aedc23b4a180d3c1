/*
 * Serializable level and chapter data, read from the Resources JSON files.
 */
using UnityEngine;

[System.Serializable]
public struct ChapterStruct
{
    public int levelsCount;
    public Vector3 finalLevelCameraPos;
}

/// <summary>
/// One board cell: grid position (x column, z row, -1 and Cols/Rows for the border ring), rotation
/// in degrees, its piece and its link.
/// </summary>
[System.Serializable]
public struct ScriptableObjStruct
{
    public Vector3 Position;
    public Vector3 Rotation;
    public ShapeTypeEnum ShapeType;
    public LinkTypeEnum LinkType;
}

[System.Serializable]
public class LevelFeatures
{
    public GameModesEnum GameMode;
    public int StepsNum;
    public int WaterNum;
}
