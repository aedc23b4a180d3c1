using UnityEngine;

public class AnimatedEnvironment : MonoBehaviour
{
    Animation animation;

    void Awake()
    {
        // Requires an Animation component on the same object.
        animation = GetComponent<Animation>();
    }

    
    private void Start()
    {
        // Subscribes in Start but unsubscribes in OnDisable, so re-enabling the object does not
        // subscribe again.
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
        // Rewind, play, sample and stop in this order put the scenery back on its first frame
        // without leaving it playing.
        animation.Rewind();
        animation.Play();
        animation.Sample();
        animation.Stop();
    }

    public void OnLevelLoose()
    {
       
    }
}
