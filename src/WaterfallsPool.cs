/*
 * Keeps inactive Waterfall instances for reuse, with one pool object per prefab. GetObject takes
 * the most recently returned instance or instantiates a new one that remembers this pool.
 * AddObject reparents a returned instance under the pool and stacks it.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterfallsPool : MonoBehaviour
{
    private Waterfall prefab;
    private List<Waterfall> availableWaterfalls = new List<Waterfall>();

    public Waterfall GetObject()
    {
        Waterfall item;
        int lastIndex = availableWaterfalls.Count - 1;
        
        if (lastIndex >= 0)
        {
            item = availableWaterfalls[lastIndex];
            availableWaterfalls.RemoveAt(lastIndex);
            // The mesh renderer stays disabled from ReturnToPool until StartWaterfall enables it
            // again.
            item.gameObject.SetActive(true);
        }
        else
        {
            item = Instantiate(prefab);
            item.transform.SetParent(transform, false);
            item.pool = this;
        }

        return item;
    }

    public void AddObject (Waterfall w)
    {
        w.transform.SetParent(transform, false);
        availableWaterfalls.Add(w);
    }

    public static WaterfallsPool GetPool (Waterfall prefab)
    {
        GameObject obj;
        
        // In the editor the pool object is not marked DontDestroyOnLoad, so it goes away with the
        // scene; in a build it persists across scene loads.
        if (Application.isEditor)
        {
            obj = new GameObject(prefab.name + " Pool");

            if (obj)
            {
                var pool = obj.AddComponent<WaterfallsPool>();

                if (pool)
                {
                    pool.prefab = prefab;
                    return pool;
                }
            }
        }

        obj = new GameObject(prefab.name + " Pool");
        DontDestroyOnLoad(obj);
        var newPool = obj.AddComponent<WaterfallsPool>();
        newPool.prefab = prefab;
        return newPool;
    }
}
