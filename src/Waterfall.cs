/*
 * Drives one waterfall effect at a module connector. A fill coroutine plays particles and raises
 * and widens the mesh while fading its vertex alpha in. A drain coroutine lowers, narrows and
 * fades the mesh, then hides it. Each start stops the coroutine already running, so fill and drain
 * never overlap. When a drain or an instant stop ends, the connector's reference is cleared and
 * the object goes back to its pool, or is destroyed if it has none.
 */
using UnityEngine;
using System.Collections;

public class Waterfall : MonoBehaviour
{
    public MeshFilter meshFilter;
    public ParticleSystem particleSystem;

    /// <summary>
    /// Set only on the prefab that pooled instances are requested from; the first request creates
    /// the pool.
    /// </summary>
    [System.NonSerialized] private WaterfallsPool poolInstanceForPrefab;
    /// <summary>
    /// Set on instances that the pool creates; when it is null, ReturnToPool destroys the object
    /// instead.
    /// </summary>
    public WaterfallsPool pool { get; set; }

    [System.NonSerialized] public Animator animator;
    private Vector3[] vertices;

    private Color[] vertexColors;
    private Mesh mesh;

    private IEnumerator coroutine;

    private Vector3 initialPos;
    private Vector3 initialScale;

    private void Awake()
    {
        // Reading MeshFilter.mesh gives this renderer its own mesh instance, so the vertex alpha
        // edits below change only this waterfall.
        mesh = meshFilter.mesh;
        // These start values are restored by ReturnToPool, so a reused instance begins from the
        // same place.
        initialPos = meshFilter.transform.localPosition;
        initialScale = meshFilter.transform.localScale;
    }

    public void ReturnToPool()
    {
        if (pool)
        {
            transform.parent = null;
            meshFilter.transform.localPosition = initialPos;
            meshFilter.transform.localScale = initialScale;
            meshFilter.GetComponent<MeshRenderer>().enabled = false;
            pool.AddObject(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public T GetPooledInstance<T>() where T : Waterfall
    {
        if (!poolInstanceForPrefab)
        {
            poolInstanceForPrefab = WaterfallsPool.GetPool(this);
        }

        return (T)poolInstanceForPrefab.GetObject();
    }

    public void OnStopWaterfallEnd()
    {
        // Clearing the connector's reference makes the next StartWaterFall fetch a pooled instance
        // rather than reuse this returned one.
        var connector = transform.parent.GetComponent<ModuleConnector>();

        if (connector != null)
        {
            connector.waterfall = null;
        }

        ReturnToPool();
    }

    public void StartWaterfall()
    {
        StopOldAndStartCoroutine(WaterfallFill());
    }

    public void StopWaterfall()
    {
        StopOldAndStartCoroutine(WaterfallDrain());
    }

    public void StopWaterfallInstantly()
    {
        meshFilter.GetComponent<MeshRenderer>().enabled = false;
        particleSystem.Stop();

        // Stopping the running coroutine first keeps a drain in progress from reaching
        // OnStopWaterfallEnd and returning the object a second time.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        
        OnStopWaterfallEnd();
    }

    private void StopOldAndStartCoroutine(IEnumerator c)
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }

        coroutine = c;
        StartCoroutine(coroutine);
    }

    private IEnumerator WaterfallFill()
    {
        particleSystem.Play();

        var waterLevel = transform.parent.GetComponent<ModuleConnector>().GetWaterLevel();

        var posTo = meshFilter.transform.localPosition;
        // With waterLevel 0.5, yAtFullFilled 1 and yBecomeVisible 0.2, the mesh starts at y 0.3
        // and width 0.5 and rises to maxY 0.8, where lerpArg reaches 1 and the scale reaches
        // (1.015, 1, 1).
        posTo.y = waterLevel * Style.Instance.style.yAtFullFilled - Style.Instance.style.yBecomeVisible;

        var scaleFrom = new Vector3(waterLevel*Style.Instance.style.yAtFullFilled, 1, waterLevel*Style.Instance.style.yAtFullFilled);
        var scaleTo = new Vector3(1.015f, 1, 1);

        meshFilter.transform.localScale = scaleFrom;
        meshFilter.GetComponent<MeshRenderer>().enabled = true;
        vertexColors = mesh.colors;
        float maxY = Style.Instance.style.yAtFullFilled - Style.Instance.style.yBecomeVisible;
        float lerpArg = 0.0f;

        // Y is clamped to maxY and the test is <=, so once the mesh is full the loop re-applies
        // the full state every frame until another coroutine replaces it.
        while (meshFilter.transform.localPosition.y <= maxY)
        {
            posTo.y = Mathf.Clamp(posTo.y + 0.1f*Style.Instance.style.speedIn*Time.smoothDeltaTime, 0f, maxY);
            meshFilter.transform.localPosition = posTo;
            // The same height fraction drives both scale and vertex alpha, so in the example the
            // first frame shows an alpha of about 0.375.
            lerpArg = meshFilter.transform.localPosition.y / maxY;
            meshFilter.transform.localScale = Vector3.Lerp(scaleFrom, scaleTo, lerpArg);

            for (int i = 0; i < vertexColors.Length; ++i)
            {
                var color = vertexColors[i];
                color.a = lerpArg;
                vertexColors[i] = color;
            }

            mesh.colors = vertexColors;
            yield return null;
        }
    }

    private IEnumerator WaterfallDrain()
    {
        particleSystem.Stop();
        meshFilter.GetComponent<MeshRenderer>().enabled = true;

        var waterLevel = transform.parent.GetComponent<ModuleConnector>().GetWaterLevel();

        var posTo = meshFilter.transform.localPosition;
        posTo.y = waterLevel * Style.Instance.style.yAtFullFilled - Style.Instance.style.yBecomeVisible;

        var scaleFrom = new Vector3(waterLevel, 1, waterLevel);
        var scaleTo = initialScale;

        vertexColors = mesh.colors;
        float maxY = Style.Instance.style.yAtFullFilled - Style.Instance.style.yBecomeVisible;
        float lerpArg = 0.0f;

        // The test reads the position before this frame's move, so a mesh already at or below
        // yBecomeVisible skips the loop and is returned at once.
        while (meshFilter.transform.localPosition.y > Style.Instance.style.yBecomeVisible)
        {
            // Y is not clamped here, and with the fill example values the loop ends once y falls
            // to 0.2, which leaves lerpArg at 0.25.
            posTo.y += -0.1f * Style.Instance.style.speedIn * Time.smoothDeltaTime;
            meshFilter.transform.localPosition = posTo;
            lerpArg = meshFilter.transform.localPosition.y / maxY;
            // The arguments are in the reverse order from the fill: lerpArg 0 gives initialScale
            // and lerpArg 1 gives the waterLevel width.
            meshFilter.transform.localScale = Vector3.Lerp(scaleTo, scaleFrom, lerpArg);

            for (int i = 0; i < vertexColors.Length; ++i)
            {
                var color = vertexColors[i];
                color.a = lerpArg;
                vertexColors[i] = color;
            }

            mesh.colors = vertexColors;
            yield return null;
        }

        meshFilter.GetComponent<MeshRenderer>().enabled = false;
        OnStopWaterfallEnd();
    }
}
