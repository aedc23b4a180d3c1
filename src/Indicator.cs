/*
 * Base for components that pulse a target transform. Each Pulse restarts a coroutine that scales
 * animObject from its Start-time scale by a style curve over the style's pulse duration.
 */
using UnityEngine;
using System.Collections;
using SWS;
using VoxelBusters.DesignPatterns;

public class Indicator : MonoBehaviour
{
    protected Vector3 originalScale;
    protected IEnumerator animation;

    [SerializeField]
    protected Transform animObject;

    protected virtual void Start()
    {
        originalScale = animObject.localScale;
    }

    protected void Pulse()
    {
        StopOldAndStartNew();
    }

    protected void StopOldAndStartNew()
    {
        // Stopping the running pulse first keeps two coroutines from writing the scale at once.
        if (animation != null)
        {
            this.StopCoroutine(animation);
        }
        animation = PulseAnim();
        this.StartCoroutine(animation);
    }

    protected IEnumerator PulseAnim()
    {
        float progress = 0.0f;
        while (progress < Style.Instance.style.indicatorPulseDuration)
        {
            progress += Time.smoothDeltaTime;
            float curveResult = Style.Instance.style.indicatorPulseCurve.Evaluate(progress / Style.Instance.style.indicatorPulseDuration);
            // A curve value of 1.2 shows the object at 120% of originalScale; the last frame
            // samples the curve at a progress that can slightly pass the duration.
            animObject.localScale = originalScale * curveResult;
            yield return null;
        }
    }

}
