/*
 * Animates one rating star in and out and plays its assigned sound clip when shown. Show and Hide
 * share one coroutine slot and stop whichever animation is running before starting the next.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.DesignPatterns;

public class Star : MonoBehaviour
{

    public AudioClipEnum StarNumber = AudioClipEnum.FirstStar;

    RectTransform rectTransform;
    UnityEngine.UI.Image image;
    IEnumerator animation;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        image = GetComponent<UnityEngine.UI.Image>();
    }

    public void Show()
    {
        if (animation != null) StopCoroutine(animation);
        animation = ShowAnim();
        StartCoroutine(animation);
        SoundManager.Instance.PlaySound(StarNumber);
    }

    public void Hide()
    {
        if (animation != null) StopCoroutine(animation);
        animation = HideAnim();
        // Unity cannot start a coroutine on an inactive object, so the fade-out is skipped there.
        if (isActiveAndEnabled) StartCoroutine(animation);
    }

    IEnumerator ShowAnim()
    {
        image.enabled = true;

        float progress = 0f;
        float size = 1f;

        float inDuration = Style.Instance.style.singleStarAnimDuration;

        Color colorAnimated = image.color;

        while (progress < inDuration)
        {
            progress += Time.deltaTime;
            float time = progress / inDuration;
            // Alpha reads buttonsCurve backwards, from time 1 down to 0, while scale follows
            // starsInCurve forward.
            colorAnimated.a = Style.Instance.style.buttonsCurve.Evaluate(1f - time);
            image.color = colorAnimated;
            size = Style.Instance.style.starsInCurve.Evaluate(time);
            rectTransform.localScale = new Vector3(size, size, 1);
            yield return null;
        }

    }

    IEnumerator HideAnim()
    {
        float progress = 0f;

        float inDuration = Style.Instance.style.singleStarAnimDuration;

        Color colorAnimated = image.color;

        while (progress < inDuration)
        {
            progress += Time.deltaTime;
            float time = progress / inDuration;
            // Fades alpha linearly from 1 to 0 over the single-star duration. Lerp clamps, so an
            // overshooting last frame still gives 0.
            colorAnimated.a = Mathf.Lerp(1f, 0, time);
            image.color = colorAnimated;
            yield return null;
        }

        // The image is disabled only after the fade-out completes; ShowAnim enables it again.
        image.enabled = false;

    }
}
