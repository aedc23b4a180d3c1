/*
 * Asset holding an ordered list of chapter entries, created from the asset menu.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "Chapters", menuName = "ScriptableObjects/Chapters", order = 1)]
public class ChaptersScriptableObject : ScriptableObject
{
    public System.Collections.Generic.List<ChapterStruct> Chapters;
}
