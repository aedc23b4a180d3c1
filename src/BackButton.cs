/*
 * Fades a back button in and out on game events and keeps it unclickable while a fade runs. It
 * subscribes to restart, win and lose events in Start and removes them in OnDestroy. Restart fades
 * it in, and win or lose fades it out. At startup it is made invisible and fades in once the
 * camera animation duration has passed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.DesignPatterns;

public class BackButton : MonoBehaviour
{

    IEnumerator animation;
    CanvasRenderer canvasRenderer;
    Button button;

    void Start()
    {
        GameManager.Instance.RestartEvent += Show;
        GameManager.Instance.GameWinEvent += Hide;
        GameManager.Instance.GameLoseEvent += Hide;

        canvasRenderer = GetComponent<CanvasRenderer>();
        button = GetComponent<Button>();

        canvasRenderer.SetAlpha(0f);
        Invoke("Show", Style.Instance.style.cameraAnimDuration);
    }

    void OnDestroy()
    {
        GameManager.Instance.RestartEvent -= Show;
        GameManager.Instance.GameWinEvent -= Hide;
        GameManager.Instance.GameLoseEvent -= Hide;
    }

    public void Show()
    {
        StopOldAndStartNew(Show(true));
    }

    public void Hide()
    {
        StopOldAndStartNew(Show(false));
    }

    void StopOldAndStartNew(IEnumerator coroutine)
    {
        // Stopping the previous fade first keeps two coroutines from writing alpha at once, so the
        // latest call wins.
        if (animation != null) StopCoroutine(animation);
        animation = coroutine;
        StartCoroutine(animation);
    }

    IEnumerator Show(bool direction)
    {
        button.interactable = false;
        float progress = 0f;
        while (progress < Style.Instance.style.cameraAnimDuration)
        {
            progress += Time.smoothDeltaTime;
            float time = progress / Style.Instance.style.cameraAnimDuration;
            canvasRenderer.SetAlpha(direction ? time : 1f - time);
            yield return null;
        }

        // Interaction comes back only after a fade-in completes; a fade-out leaves the button
        // disabled.
        button.interactable = direction;
    }

}
