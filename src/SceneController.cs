/*
 * Drives all scene changes. At launch it loads either the first-start level or the menu additively
 * behind a black fader. Afterwards, FadeAndLoadScene fades to black, unloads the active scene,
 * awaits any loading coroutine, loads the new scene additively and fades back in.
 * LoadSceneAndSetActive shows a percentage in progressText and, through a one-shot sceneLoaded
 * handler, makes the new scene active and starts the fade-in. Fade and FadeAndLoadScene share
 * isFading, so a switch requested during a fade or a switch is ignored. Other systems hook in through
 * BeforeSceneUnload, SceneLoadingInProgressEvent and AfterSceneLoad.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Firebase.Analytics;

public class SceneController : MonoBehaviour
{
    public float FadeDuration = 1f;                          // How long it takes to fade (in seconds).
    public string StartingSceneName = "Menu";       // The name of the scene to Start.
    public string FirstStartSceneName = "LevelScene";
    [NonSerialized] public bool menuLaunchAnim = true;
    public CanvasGroup FaderCanvasGroup;                                   // The fading UI.
    public static SceneController Instance { get; private set; }          // Reference to this Instance.
    private bool isFading;                     // Whether the scene is currently fading.
    public CameraMan cameraMan;
    public Text progressText;
    public Text loadingTitle;
    /// <summary>
    /// Raised with the old scene's name just before that scene is unloaded.
    /// </summary>
    public event Action<string> BeforeSceneUnload;
    public event Action<string> AfterSceneLoad;
    /// <summary>
    /// Coroutine hooks that run and are awaited between unloading the old scene and loading the new
    /// one. FirstStartLoading invokes this directly, so a subscriber must be attached before a
    /// first start.
    /// </summary>
    public event SceneLoadingInProgress SceneLoadingInProgressEvent;
    public delegate IEnumerator SceneLoadingInProgress(string name);
    void Awake()
    {
        //Make sure this class is a singleton
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    IEnumerator FirstStartLoading()
    {
        SceneController.Instance.cameraMan.clouds.StartParticles();
        yield return StartCoroutine(SceneLoadingInProgressEvent(FirstStartSceneName));

        yield return StartCoroutine(LoadSceneAndSetActive(FirstStartSceneName));
        // Short pause after the load before the camera runs its post-load step for the first-start
        // scene.
        yield return new WaitForSeconds(0.2f);
        cameraMan.AfterLevelLoad(FirstStartSceneName);
    }

    IEnumerator Start()
    {

        // Counts launches in PlayerPrefs; the incremented total is what is sent to devtodev.
        SaveManager.Instance.SessionsCount++;

        //SendUserSessionsEvent
        DevToDevAnalytics.Instance.SendUserSessions(SaveManager.Instance.SessionsCount);

        //Set the initial alpha to Start off with a black screen.
        FaderCanvasGroup.alpha = 1f;

        // FirstStart is cleared only after the first-start load finishes, so a launch interrupted
        // during that load takes the first-start path again.
        if (SaveManager.Instance.FirstStart)
        {
            yield return StartCoroutine(FirstStartLoading());
            SaveManager.Instance.FirstStart = false;
        }
        else
        {
            yield return StartCoroutine(LoadSceneAndSetActive(StartingSceneName));
        }

    }

    public void FadeAndLoadScene(string sceneName)
    {
        // A request that arrives while a fade is running is dropped, not queued.
        if (!isFading)
            StartCoroutine(FadeAndSwitchScenes(sceneName));
    }

    IEnumerator FadeAndSwitchScenes(string sceneName)
    {
        yield return StartCoroutine(Fade(1f));
        // Set again for the unload and load, so a switch requested meanwhile is refused too.
        isFading = true;

        Scene scene = SceneManager.GetActiveScene();
        if (BeforeSceneUnload != null)
            BeforeSceneUnload(scene.name);
        // The unload is not awaited. Because ActivateScene makes each loaded scene active, the
        // scene unloaded here is the one this controller loaded last.
        SceneManager.UnloadSceneAsync(scene.buildIndex);
        Resources.UnloadUnusedAssets();

        if (SceneLoadingInProgressEvent != null)
            yield return StartCoroutine(SceneLoadingInProgressEvent(sceneName));
        yield return StartCoroutine(LoadSceneAndSetActive(sceneName));

        if (AfterSceneLoad != null)
            AfterSceneLoad(sceneName);


        yield return StartCoroutine(Fade(0f));
    }

    IEnumerator LoadSceneAndSetActive(string sceneName)
    {
        yield return null;
        // progressText must be assigned, because both the load and the activation handler sit
        // inside this check.
        if (progressText != null)
        {
            progressText.text = "Loading 0";
            // Subscribed before the load starts so the handler catches this scene's sceneLoaded
            // callback; it removes itself on its first call.
            SceneManager.sceneLoaded += ActivateScene;
            AsyncOperation ao = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            int percent = 0;
            StringBuilder sb = new StringBuilder();
            while (!ao.isDone)
            {
                // Maps Unity's load progress to a percentage in which 0.89 reads as 100. At
                // progress 0.45, 45 * 100 / 89 gives 50 with integer division.
                percent = (int)(ao.progress * 100) * 100 / 89;
                sb.Clear();
                sb.Append("Loading ");
                sb.Append(percent);
                progressText.text = sb.ToString();
                yield return null;
            }
            progressText.enabled = false;
            loadingTitle.enabled = false;
        }
    }

    void ActivateScene(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= ActivateScene;
        SceneManager.SetActiveScene(scene);
        // Starts the fade-in as soon as the scene has loaded. On launch this is the only fade-in,
        // since Start calls no Fade.
        StartCoroutine(Fade(0f));
    }

    public IEnumerator Fade(float finalAlpha)
    {
        //Set this to prevent raycasting while fading.
        isFading = true;
        FaderCanvasGroup.blocksRaycasts = true;

        // The speed is fixed from the starting distance, so every fade lasts FadeDuration. From
        // alpha 1 to 0 with FadeDuration 1 the speed is 1 per second; from 0.5 to 0 it is 0.5 per
        // second, which still takes one second.
        float fadeSpeed = Mathf.Abs(FaderCanvasGroup.alpha - finalAlpha) / FadeDuration;
        while (!Mathf.Approximately(FaderCanvasGroup.alpha, finalAlpha))
        {
            FaderCanvasGroup.alpha = Mathf.MoveTowards(FaderCanvasGroup.alpha, finalAlpha, fadeSpeed * Time.deltaTime);
            yield return null;
        }

        //Once the fading is over, enable raycast.

        isFading = false;
        FaderCanvasGroup.blocksRaycasts = false;
    }

    IEnumerator FadingWithWaitCoroutine(float finalAlpha, float duration)
    {
        // Waits the given number of seconds, then runs a normal fade to finalAlpha.
        yield return new WaitForSeconds(duration);
        yield return StartCoroutine(Fade(finalAlpha));
    }

    public void FadingWithWait(float finalAlpha, float duration)
    {
        StartCoroutine(FadingWithWaitCoroutine(finalAlpha, duration));
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // The engine also calls this with false when the app resumes; only a pause is logged.
        if (!pauseStatus)
            return;
        Debug.Log("OnApplicationPaused");
        var levelNum = LevelLoader.Instance.LevelNumber;
        var chapterNum = SaveManager.Instance.CurrentChapterNum;
        // Logs an absolute level number of level + chapter * the current chapter's level count.
        // For example, level 3 in chapter 2 with 10 levels gives 23.
        FirebaseAnalytics.LogEvent("app_quit", "level_number",
            levelNum + chapterNum * LevelLoader.Instance.chaptersScriptableObj.Chapters[chapterNum].levelsCount);

    }
}
