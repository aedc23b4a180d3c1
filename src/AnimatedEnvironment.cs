/*
 * Plays this object's Animation when the level is won and resets it on restart, listening to
 * GameManager events only while the object is enabled.
 */
using UnityEngine;

public class AnimatedEnvironment : MonoBehaviour
{
    Animation animation;

    void Awake()
    {
        animation = GetComponent<Animation>();
    }

    
    private void OnEnable()
    {
        // Subscribes on each enable, as OnDisable unsubscribes.
        GameManager.Instance.GameWinEvent += OnLevelPassed;
        GameManager.Instance.RestartEvent += OnLevelRestart;
        GameManager.Instance.GameLoseEvent += OnLevelLoose;
    }

    private void OnDisable()
    {
        GameManager.Instance.GameWinEvent -= OnLevelPassed;
        GameManager.Instance.RestartEvent -= OnLevelRestart;
        GameManager.Instance.GameLoseEvent -= OnLevelLoose;
    }

    public void OnLevelPassed()
    {
        animation.Play();
    }

    public void OnLevelRestart()
    {
        // Rewinding, playing, sampling and then stopping applies the first frame's pose and leaves
        // the animation halted there.
        animation.Rewind();
        animation.Play();
        animation.Sample();
        animation.Stop();
    }

    public void OnLevelLoose()
    {
       
    }
}
