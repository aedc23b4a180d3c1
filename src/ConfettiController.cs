using UnityEngine;

/// <summary>
/// Plays confetti on a win only at the last level of a chapter; the win listener is attached per
/// level load and removed on menu load or disable, and the load listeners on each enable.
/// </summary>
public class ConfettiController : MonoBehaviour
{
    public ParticleSystem particleSystem; // show particles effects
    void OnEnable()
    {
        if (LevelLoader.Instance != null)
        {
            // Skipped entirely when LevelLoader is absent at enable, so no effect plays until the
            // next enable.
            LevelLoader.Instance.LevelSceneLoadedEvent += OnLevelLoaded;
            LevelLoader.Instance.MenuLoadedEvent += OnMenuLoaded;
        }
    }
    private void OnDisable()
    {
        if (LevelLoader.Instance != null)
        {
            LevelLoader.Instance.LevelSceneLoadedEvent -= OnLevelLoaded;
            LevelLoader.Instance.MenuLoadedEvent -= OnMenuLoaded;
        }
        if (GameManager.Instance != null)
        {
            GameManager.Instance.GameWinEvent -= OnGameWin;
        }
    }
    private void OnLevelLoaded()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.GameWinEvent += OnGameWin;
        }
    }
    private void OnMenuLoaded()
    {
        // Stop alone leaves live particles on screen, so Clear also removes them before the menu
        // shows.
        particleSystem.Stop();
        particleSystem.Clear();
        if (GameManager.Instance != null)
        {
            GameManager.Instance.GameWinEvent -= OnGameWin;
        }
    }
    private void OnGameWin()
    {
        if (LevelLoader.Instance.IsLastLevelAtChapter)
        {
            particleSystem.Play();
        }
    }
}
