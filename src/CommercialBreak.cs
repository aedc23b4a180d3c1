/*
 * Shows or hides an ad-break overlay made of a text and a set of images, and plays its Animation
 * on show.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommercialBreak : MonoBehaviour
{
    [SerializeField]
    Text text;

    [SerializeField]
    Image[] images;

    Animation animation;

    void Start()
    {
        animation = GetComponent<Animation>();
        Hide();
    }

    public void Hide()
    {
        SetActive(false);
        SampleFirstFrame();
    }

    public void Show()
    {
        Debug.Log("Show commercial break");
        SetActive(true);
        animation.Play();
    }

    /// <summary>
    /// Rewind, Play, Sample and Stop apply the clip's first frame without running it, so the next
    /// Show starts from the initial pose.
    /// </summary>
    void SampleFirstFrame()
    {
        if (animation)
        {
            animation.Rewind();
            animation.Play();
            animation.Sample();
            animation.Stop();
        }
    }

    void SetActive(bool active)
    {
        text.gameObject.SetActive(active);
        foreach (Image image in images)
        {
            image.gameObject.SetActive(active);
        }
    }
}
