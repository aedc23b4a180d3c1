/*
 * Receives animation events for the water in and out clips and keeps the shared waterAnimsCounter
 * on ConnectionManager in step. The counter goes up by one when an in clip starts and down by one
 * when that clip ends or is interrupted. The animating flag makes sure each start is matched by
 * only one decrement. In clips show the mesh renderers when they start, and out clips hide them
 * when they end.
 */
using UnityEngine;
using System.Linq;

public class WaterFillingAnimationsEventsHandler : MonoBehaviour
{
    private string[] inAnimations = {"WaterIn", "WaterInSlow", "WaterInSingle", "WaterInSingleSlow"};
    private string[] outAnimations = {"WaterOut", "WaterOutSlow", "WaterOutSingle", "WaterOutSingleSlow"};
    private SkinnedMeshRenderer skinnedMeshRenderer;
    private MeshRenderer meshRenderer;
    private bool animating = false;

    public string lastAnim;

    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
    }

    public void AnimStart(string name)
    {
        lastAnim = name;

        if (!outAnimations.Contains(name) && inAnimations.Contains(name))
        {
            // An in clip that starts while one is still counted adds nothing, since the flag
            // allows only one decrement.
            if (!animating)
                ++ConnectionManager.Instance.waterAnimsCounter;
            animating = true;

            if (meshRenderer != null)
            {
                meshRenderer.enabled = true;
            }

            if (skinnedMeshRenderer != null)
            {
                skinnedMeshRenderer.enabled = true;
            }
        }
    }

    public void AnimEnd(string name)
    {
        if (outAnimations.Contains(name))
        {
            if (meshRenderer != null)
            {
                meshRenderer.enabled = false;
            }

            if (skinnedMeshRenderer != null)
            {
                skinnedMeshRenderer.enabled = false;
            }
        }
        else if (inAnimations.Contains(name) && animating)
        {
            animating = false;
            --ConnectionManager.Instance.waterAnimsCounter;
        }
    }

    public void Interruption()
    {
        // Only in clips set the flag, so an in clip interrupted after an out clip has started is
        // still counted down.
        if (animating)
        {
            animating = false;
            --ConnectionManager.Instance.waterAnimsCounter;
        }
    }
}
