/*
 * Loads MainScene on Awake in Single mode, replacing the open scenes, and once loading finishes
 * makes the last scene in the loaded list active.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TestPreloader : MonoBehaviour
{
    void Awake()
    {
        StartCoroutine(LoadSceneAndSetActive("MainScene"));
    }

    IEnumerator LoadSceneAndSetActive(string sceneName)
    {
        AsyncOperation ao = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
        
        while (!ao.isDone)
        {
            yield return null;
        }
        SceneManager.SetActiveScene(SceneManager.GetSceneAt(SceneManager.sceneCount - 1));
    }
}
