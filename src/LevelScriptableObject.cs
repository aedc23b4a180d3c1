/*
 * Asset with a level's id, grid size, per-cell entries and features.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelScriptableObject : ScriptableObject
{
    public Coomon.LevelAndChapterNum id;
    public int Cols;
    public int Rows;
    public List<ScriptableObjStruct> LevelGrid;
    public LevelFeatures LevelFeatures;
}
