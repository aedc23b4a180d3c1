/*
 * Loops a hint animation for new players. On start it checks the saved progress and, if it
 * matches, replays the animation every six seconds until the object is destroyed.
 */
using System.Collections;
using UnityEngine;

public class TutorialMenu : MonoBehaviour
{
    [SerializeField] private new Animation animation;
    
    void Start()
    {
        OnMenuLoaded();
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    private void OnMenuLoaded()
    {
        // Shows the hint only in the first session and first chapter, when chapter data has at
        // least two entries and the first level of entry 1 is open.
        if (SaveManager.Instance != null 
            && SaveManager.Instance.SessionsCount <= 1 
            && SaveManager.Instance.CurrentChapterNum <= 1 
            && SaveManager.Instance.ChaptersData != null 
            && SaveManager.Instance.ChaptersData.Count > 1
            && SaveManager.Instance.ChaptersData[1].LevelsState.Count > 0 
            && SaveManager.Instance.ChaptersData[1].LevelsState[0] == LevelStateEnum.Open)
        {
            StartCoroutine(AnimateCycle());
        }
    }

    private IEnumerator AnimateCycle()
    {
        WaitForSeconds wfs = new WaitForSeconds(6);

        while (true)
        {
            animation.Play();
            yield return wfs;
        }
    }
}
