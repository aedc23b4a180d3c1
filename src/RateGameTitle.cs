/*
 * Shows this object and plays its animation only when the current chapter is listed in chapters
 * and that chapter's first level is Open. Otherwise the object deactivates itself in Awake.
 */
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class RateGameTitle : MonoBehaviour
{
    [SerializeField] int[] chapters;
    [SerializeField] Animation animation;
    void Awake()
    {
        var show = false;
        foreach(var chapter in chapters)
        {
            if(SaveManager.Instance.CurrentChapterNum == chapter)
            {
                var chapterSaveData = SaveManager.Instance.GetLevelDataByChapter(chapter);
                if(chapterSaveData != null)
                    show = chapterSaveData.LevelsState[0] == LevelStateEnum.Open;
                if (show)
                    break;
            }
        }

        gameObject.SetActive(show);
        if (show)
            animation.Play();
    }
}
