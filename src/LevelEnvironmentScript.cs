/*
 * Connects the game's win, restart and lose events to inspector-set UnityEvents and to the level's
 * environment animations. At start, animations are posed at their first frame and left stopped.
 * They play when the level is passed and are reset on a restart that follows a pass.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.Events;

public class LevelEnvironmentScript : MonoBehaviour
{
    [SerializeField, Tooltip("Animations to start after level has been passed")] private Animation[] animations;
    [SerializeField, FoldoutGroup("UnityEvents")] private UnityEvent onGameInit, onLevelPassed, onLevelRestart, onLevelLoose;
    /// <summary>
    /// Set by OnLevelPassed and never cleared here, so after the first pass every restart rewinds
    /// the animations.
    /// </summary>
    private bool wasPassed;

    /// <summary>
    /// Subscribes on each enable, as OnDisable unsubscribes, with or without animations, so the
    /// UnityEvents fire either way.
    /// </summary>
    private void OnEnable()
    {
        GameManager.Instance.GameWinEvent += OnLevelPassed;
        GameManager.Instance.RestartEvent += OnLevelRestart;
        GameManager.Instance.GameLoseEvent += OnLevelLoose;
    }

    private void Start()
    {
        // Poses the animations before the first win can play them, so they do not show a stray end
        // frame.
        if (animations.Length > 0)
        {
            RewindAnimation();
        }
    }    

    [ButtonGroup("AnimationButtons")]
    public void OnLevelPassed()
    {
        wasPassed = true;

        foreach (var item in animations)
        {
            item.Play();
        }
        if(onLevelPassed != null)
        {
            onLevelPassed.Invoke();
        }
    }

    [ButtonGroup("AnimationButtons")]
    public void OnLevelRestart()
    {
        if (wasPassed)
            RewindAnimation();

        if(onLevelRestart != null)
        {
            onLevelRestart.Invoke();
        }
    }

    public void OnLevelLoose()
    {
        if(onLevelLoose != null)
        {
            onLevelLoose.Invoke();
        }
    }

    /// <summary>
    /// Nothing in this class subscribes this to a GameManager event; it fires only when called
    /// directly.
    /// </summary>
    public void OnGameInit()
    {
        if(onGameInit != null)
        {
            onGameInit.Invoke();
        }
    }

    [ButtonGroup("AnimationButtons")]
    private void RewindAnimation()
    {
        if(animations.Length > 0)
        {
            foreach (var item in animations)
            {
                // Rewind, then Play, Sample and Stop apply the first frame's pose at once and
                // leave the clip stopped there.
                item.Rewind();
                item.Play();
                item.Sample();
                item.Stop();
            }
        }
    }

    private void OnDisable()
    {
        GameManager.Instance.GameWinEvent -= OnLevelPassed;
        GameManager.Instance.RestartEvent -= OnLevelRestart;
        GameManager.Instance.GameLoseEvent -= OnLevelLoose;
    }

}
