/*
 * Coordinates a module's water. Fill and drain requests go to the child WaterMeshAnim, and
 * waterfalls at connectors are started or stopped through pooled instances. The connector list is
 * read from the WaterMeshAnim in Start, so every other call must come after Start. The mesh
 * animation runs only when the module has no child Animator; an Animator is instead driven through
 * the speed set by WaterOutAnimSpeed.
 */
using Water;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WaterFilling : MonoBehaviour
{
    private readonly int animSpeedHash = Animator.StringToHash("AnimSpeed");

    public Waterfall waterfallPrefab;
    private Animator animator;
    private ModuleConnector[] connectors;
    private Animator waterfallAnimator;

    private void Start()
    {
        animator = GetComponentInChildren<Animator>();
        // Fill and Drain use the first entry as the default connector, so this array must not be
        // empty.
        connectors = GetComponentInChildren<WaterMeshAnim>().moduleConnectors;
    }

    public void WaterOutAnimSpeed(float speed)
    {
        if (animator != null)
        {
            animator.SetFloat(animSpeedHash, speed);
        }
    }

    public void Fill()
    {
        FillFromConnector(connectors[0]);
    }

    public void Drain()
    {
        DrainFromConnector(connectors[0]);
    }

    public void FillFromConnector(ModuleConnector connector)
    {
        FillFromConnector(connector, true);
    }

    public void FillFromConnector(ModuleConnector connector, bool slow)
    {
        AnimateFromConnector(true, connector, slow);
    }

    public void DrainFromConnector(ModuleConnector connector)
    {
        DrainFromConnector(connector, true);
    }

    public void DrainFromConnector(ModuleConnector connector, bool slow)
    {
        // Marking the connector off before animating means later fills and
        // GetFilledConnectorsCount no longer count it.
        connector.WaterState = WaterStateEnum.WaterTurnOff;
        AnimateFromConnector(false, connector, slow);
    }

    private void AnimateFromConnector(bool isFill, ModuleConnector connector, bool slow)
    {
        if (animator == null)
        {
            if (isFill)
            {
                // The list comes from connector states, and the argument is not added to it. With
                // zero or one connector marked on, the fill starts from the given connector; with
                // two or more, it starts from all marked connectors together.
                var filledConnectors = GetFilledConnectors();

                if (filledConnectors.Length <= 1)
                {
                    GetComponentInChildren<WaterMeshAnim>().FillFromConnector(connector, slow);
                }
                else
                {
                    GetComponentInChildren<WaterMeshAnim>().FillFromConnectors(filledConnectors, slow);
                }
            }
            else
            {
                GetComponentInChildren<WaterMeshAnim>().DrainFromConnector(connector, slow);
            }
        }
    }

    public void StartWaterFall(ModuleConnector connector)
    {
        // A connector keeps its waterfall until OnStopWaterfallEnd clears it, so a repeated start
        // restarts the fill on the same instance.
        if (connector.waterfall == null)
        {
            connector.waterfall = waterfallPrefab.GetPooledInstance<Waterfall>();
            connector.waterfall.transform.SetParent(connector.transform, false);
            // Position and rotation are set explicitly because a reused instance keeps the local
            // transform it had under its last parent.
            connector.waterfall.transform.localPosition = Vector3.zero;
            connector.waterfall.transform.localEulerAngles = waterfallPrefab.transform.localEulerAngles;
        }

        connector.waterfall.StartWaterfall();
    }

    public void StopWaterFall(ModuleConnector connector)
    {
        if (connector.waterfall == null)
        {
            connector.waterfall = waterfallPrefab.GetPooledInstance<Waterfall>();
        }

        connector.waterfall.StopWaterfall();
    }

    public void StopWaterFallInstantly(ModuleConnector connector)
    {
        if (connector.waterfall == null)
        {
            connector.waterfall = waterfallPrefab.GetPooledInstance<Waterfall>();
        }

        connector.waterfall.StopWaterfallInstantly();
    }

    /// <summary>
    /// Counts connectors whose state is WaterTurnOn and skips null entries; GetFilledConnectors
    /// applies the same test but returns the connectors themselves.
    /// </summary>
    public int GetFilledConnectorsCount()
    {
        int count = 0;

        for (int i = 0; i < connectors.Length; i++)
        {
            if (connectors[i] != null && connectors[i].WaterState == WaterStateEnum.WaterTurnOn)
            {
                ++count;
            }
        }

        return count;
    }

    private ModuleConnector[] GetFilledConnectors()
    {
        List<ModuleConnector> filledConnectors = new List<ModuleConnector>();

        for (int i = 0; i < connectors.Length; i++)
        {
            if (connectors[i] != null && connectors[i].WaterState == WaterStateEnum.WaterTurnOn)
            {
                filledConnectors.Add(connectors[i]);
            }
        }

        return filledConnectors.ToArray();
    }
}
