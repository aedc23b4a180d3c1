/*
 * Tracks how water flows through the board's rotating aqueduct pieces and keeps each piece's water
 * state in step with rotations. InitConnections gathers the exits of every piece on the board,
 * groups the exits that belong to one multi-exit piece, and subscribes to rotation and fill
 * events. Water starts at a starter connector. Each filled connector then hands the water to the
 * touching connector of the neighbouring piece, and path grows in the order the water arrives.
 * When a piece starts turning, its wet neighbours become waterfalls, path is rebuilt from
 * zeroConnector, and whatever fell off is drained. When the turn finishes, waterfalls that touch
 * the turned piece reconnect to it. A restart unsubscribes and reruns InitConnections.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class ConnectionManager : MonoBehaviour
{
    public static ConnectionManager Instance;

    public AfterRotateDust dust;

    public float AfterWaterAnimDelay = 0.5f;

    public float WaterOutAnimSpeed = 2;

    private BoardManager boardManager;
    private List<ModuleConnector> modules;
    private List<List<ModuleConnector>> groupsList;
    /// <summary>
    /// Connectors currently holding water, in the order they were reached; rebuilt from
    /// zeroConnector whenever a rotation cuts water off.
    /// </summary>
    [SerializeField] private List<ModuleConnector> path;
    /// <summary>
    /// Snapshot of path taken in OnRotateStart.
    /// </summary>
    [SerializeField] private List<ModuleConnector> oldPath;
    private List<AbstractShape> shapeList;
    /// <summary>
    /// Set to true once any piece is a Tee; nothing here sets it back, so it stays true across
    /// restarts.
    /// </summary>
    public bool HasTeeAq { get; private set; }
    public int waterAnimsCounter;
    /// <summary>
    /// Starter connector found by StartWaterFromZeroConnector; every path rebuild begins here.
    /// </summary>
    private ModuleConnector zeroConnector;
    /// <summary>
    /// Stack of pieces turned by the player, taken from the end by Undo.
    /// </summary>
    [System.NonSerialized] public List<Shape> rotatedShapes = new List<Shape>();

    /// <summary>
    /// Connectors in exactly one of path and oldPath, as computed by the last BreakChain.
    /// </summary>
    public List<ModuleConnector> Diff;

    public event FinishRotateDelegate FinishRotateEvent;
    public event WaterFallTurnedOnDelegate WaterFallTurnedOnEvent;
    public event WaterFallTurnOffDelegate WaterFallTurnOffEvent;
    public event ExitFoundDelegate ExitFoundEvent;
    public event ExitLostDelegate ExitLostEvent;
    public bool IsFinalModuleBeforeLoseFound;
    public event System.Action WaterConnected;

    private void Awake()
    {
        // The first instance to wake becomes Instance; any later one destroys its whole game
        // object, not just this component.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void OnDisable()
    {
        // shapeList is still null when the component is disabled before Start ran.
        shapeList?.ForEach(c =>
        {
            c.RotateFinishEvent -= OnRotateFinish;
            c.RotateStartEvent -= OnRotateStart;
            if (c.RefWaterAnim != null)
            {
                c.RefWaterAnim.ConnectorFilledEvent -= OnConnectorFilled;
            }
        });
        
        if (SceneController.Instance != null)
        {
            SceneController.Instance.cameraMan.clouds.SkyBecomeClear -= OnSkyBecomeClear;   
        }
    }

    void OnEnable()
    {
        // Subscribes only when the scene controller already exists; OnDisable removes the same
        // handler under the same check.
        if (SceneController.Instance != null)
        {
            SceneController.Instance.cameraMan.clouds.SkyBecomeClear += OnSkyBecomeClear;
        }
    }

    private void OnSkyBecomeClear()
    {
        // Water starts once the sky clears, and the game counts as running from then on.
        StartWaterFromZeroConnector();
        GameManager.Instance.gameRunning = true;
        SoundManager.Instance.PlaySound(AudioClipEnum.WaterStreamIn);
    }

    public bool FindFinalModule()
    {
        // True only when some connector in the current path is final, meaning the water currently
        // reaches a final connector.
        for (int i = 0; i < path.Count; i++)
        {
            if (path[i].IsFinal)
            {
                return true;
            }
        }

        return false;
    }

    private void InitConnections()
    {
        // Called from Start and again after each restart; clearing rotatedShapes keeps the undo
        // history from crossing a restart.
        boardManager = BoardManager.Instance;
        
        rotatedShapes.Clear();
        
        //ищем все трубы в списке ячеек
        shapeList = boardManager.boardCellList.Where(cell => cell.GetComponentInChildren<AbstractShape>() != null)
            .Select(cell => cell.GetComponentInChildren<AbstractShape>()).ToList();

        //подписываемся на событийки всех труб
        shapeList.ForEach(c =>
        {
            // Dispose or OnDisable must remove these handlers; otherwise a restart would subscribe
            // them a second time.
            c.RotateFinishEvent += OnRotateFinish;
            c.RotateStartEvent += OnRotateStart;
            if (c.RefWaterAnim != null)
            {
                c.RefWaterAnim.ConnectorFilledEvent += OnConnectorFilled;
            }

            if (c.ShapeType == ShapeTypeEnum.Tee && !HasTeeAq)
            {
                HasTeeAq = true;
            }
        });

        //команда SelectMany хэндлит список из списков и составляет один общий список (не имеет значения что это список из списков)
        modules = shapeList.SelectMany(t => t.GetExits()).ToList();

        // Exits are grouped by the exact world position of their piece, so the exits of one piece
        // share a group. Pieces with a single exit are dropped here and handled by FindGroupWith.
        // For example, a piece with three exits gives one group of three, and a piece with one
        // exit gives no group.
        var groups = modules.GroupBy(v => v.GetComponentInParent<AbstractShape>().transform.position)
            .Where(g => g.Count() > 1)
            .Select(g => g);
        groupsList = new List<List<ModuleConnector>>();
        foreach (var g in groups)
        {
            var group = new List<ModuleConnector>();
            foreach (var m in g)
            {
                group.Add(m);
            }

            groupsList.Add(group);
        }
    }

    private void Start()
    {
        InitConnections();
        GameManager.Instance.RestartEvent += OnRestart;

        // In the generation room water starts without waiting for the sky, and Invoke defers the
        // call rather than running it inside Start.
        if (GameManager.Instance.IsGenerationRoom)
        {
            Invoke("StartWaterFromZeroConnector", 0);
        }
    }

    private void OnRestart()
    {
        // Unsubscribing first keeps InitConnections from adding the handlers twice.
        Dispose();
        InitConnections();
    }

    /// <summary>
    /// A connector of a single-exit piece belongs to no group and stands alone in a group of one.
    /// </summary>
    private List<ModuleConnector> FindGroupWith(ModuleConnector connector)
    {
        // Linear scan over every group; returns the first group that holds this exact connector
        // object.
        for (int i = 0; i < groupsList.Count; i++)
        {
            for (int j = 0; j < groupsList[i].Count; j++)
            {
                if (groupsList[i][j] == connector)
                {
                    return groupsList[i];
                }
            }
        }

        return new List<ModuleConnector> { connector };
    }

    bool FindSimilarConnector(ModuleConnector connector, List<ModuleConnector> list)
    {
        bool similar = false;
        for (int i = 0; i < list.Count; i++)
        {
            if (connector == path[i])
            {
                similar = true;
            }
        }

        return similar;
    }

    private void FindPathFrom(ModuleConnector connector)
    {
        // A connector of a single-exit piece stands alone in its group, so the walk ends there.
        var group = FindGroupWith(connector);
        for (int j = 0; j < group.Count; j++)
        {
            // Each exit of the entered piece joins path once, and only exits other than the entry
            // lead on to the neighbouring piece.
            if (!FindSimilarConnector(group[j], path))
            {
                path.Add(group[j]);
                if (connector != group[j])
                {
                    var c = FindTheSameConnector(group[j], modules);
                    if (c != null)
                    {
                        bool checkSimilar = FindSimilarConnector(c, path);
                        // The walk stops at a neighbour that is mid-rotation or already in path,
                        // which also keeps the recursion from bouncing between two pieces.
                        if (!c.InRotating && !checkSimilar)
                            FindPathFrom(c);
                    }
                }
            }
        }
    }

    private void FindFinalModuleFrom(ModuleConnector connector)
    {
        var group = FindGroupWith(connector);
        for (int j = 0; j < group.Count; j++)
        {
            if (group[j].IsFinal)
            {
                IsFinalModuleBeforeLoseFound = true;
                return;
            }

            if (connector != group[j])
            {
                var c = FindTheSameConnector(group[j], modules);
                if (c != null)
                {
                    FindFinalModuleFrom(c);
                }
            }
        }
    }

    public void DrainAllWater()
    {
        // Walks the whole path and raises no exit-lost event. Only valves and the starter are
        // drained; other wet connectors just switch off. path itself is not cleared.
        for (int i = 0; i < path.Count; i++)
        {
            if (path[i].WaterState == WaterStateEnum.WaterTurnOn)
            {
                path[i].WaterState = WaterStateEnum.WaterTurnOff;
                if (path[i].IsValve || path[i].IsStarter)
                {
                    path[i].IsValve = false;
                    path[i].waterFilling.DrainFromConnector(path[i],slow: true);
                }
            }
            else if (path[i].WaterState == WaterStateEnum.WaterFall)
            {
                path[i].WaterState = WaterStateEnum.WaterTurnOff;
                // A final connector's waterfall is switched off without stopping the fall or
                // firing the turn-off event.
                if (!path[i].IsFinal)
                {
                    WaterFallTurnOffEvent?.Invoke();
                    path[i].waterFilling.StopWaterFall(path[i]);
                    if (path[i].IsValve)
                    {
                        path[i].IsValve = false;
                        path[i].waterFilling.DrainFromConnector(path[i],slow: true);
                    }
                }
            }
        }
    }

    private void OnConnectorFilled(ModuleConnector connector, float waterLevelOnConnector)
    {
        // A connector that is already on or falling is ignored, so each fill is handled once until
        // the connector is switched off again.
        if (connector.WaterState == WaterStateEnum.WaterTurnOff)
        {
            connector.WaterState = WaterStateEnum.WaterTurnOn;
            path.Add(connector);
            var foundedConnector = FindTheSameConnector(connector, modules);
            // No touching connector means the water has reached an open end. A final connector
            // raises ExitFoundEvent if anyone listens; otherwise the water spills as a waterfall.
            if (foundedConnector == null)
            {
                if (ExitFoundEvent != null && connector.IsFinal)
                {
                    ExitFoundEvent.Invoke();
                }
                else
                {
                    connector.WaterState = WaterStateEnum.WaterFall;
                    connector.waterFilling.StartWaterFall(connector);
                    WaterFallTurnedOnEvent?.Invoke();
                }
            }
            else if (foundedConnector.InRotating)
            {
                // A neighbour that is still turning cannot take water, so the connector spills
                // until StartWater reconnects it after the rotation.
                connector.WaterState = WaterStateEnum.WaterFall;
                connector.waterFilling.StartWaterFall(connector);
                WaterFallTurnedOnEvent?.Invoke();
            }
            else
            {
                // Water passes only when the neighbour's ground level for its connector type is
                // below the level here. For example, 0.02 against 0.0375 flows, while 0.05 against
                // 0.0375 changes nothing. The neighbour becomes a valve, which BreakChain and
                // DrainAllWater later drain.
                var groundWavePosY =
                    foundedConnector.waterMeshAnim.waterLevelPerConnector[(int) foundedConnector.type];
                if (groundWavePosY < waterLevelOnConnector)
                {
                    foundedConnector.IsValve = true;
                    foundedConnector.WaterState = WaterStateEnum.WaterTurnOn;
                    foundedConnector.waterFilling.FillFromConnector(foundedConnector);
                    path.Add(foundedConnector);
                }
            }
        }
    }

    private void OnRotateStart(Shape shape)
    {
        if (!GameManager.Instance.IsGenerationRoom)
        {
            SoundManager.Instance.PlaySound(AudioClipEnum.AqueductTap);
        }

        // Marking the exits as rotating first makes FindPathFrom treat this piece as a wall during
        // the rebuild below.
        foreach (var conn in shape.GetExits().ToList())
        {
            conn.InRotating = true;
        }

        var lst = shape.GetExits().ToList();
        var realcount = 0;
        // Every wet connector touching the turning piece becomes a waterfall, and realcount counts
        // them.
        for (int i = 0; i < lst.Count; i++)
        {
            var connector = FindTheSameConnector(lst[i], path);
            if (connector != null && connector.WaterState == WaterStateEnum.WaterTurnOn)
            {
                connector.WaterState = WaterStateEnum.WaterFall;
                connector.waterFilling.StartWaterFall(connector);
                WaterFallTurnedOnEvent?.Invoke();
                realcount++;
            }
        }

        // With no wet neighbour touching the piece, the flow is unaffected and path is left
        // unchanged.
        if (realcount == 0)
        {
            return;
        }

        // Must be kept before path is replaced, since BreakChain compares the two lists.
        oldPath = path;
        path = new List<ModuleConnector>();
        // The rebuild starts at zeroConnector, and the rotating piece stops the walk, so pieces
        // reachable only through it drop out of path.
        FindPathFrom(zeroConnector);
        BreakChain();
    }

    private void StartWaterFallFromConnectors(Shape shape)
    {
        var lst = shape.GetExits();
        for (int i = 0; i < lst.Length; i++)
        {
            var connector = FindTheSameConnector(lst[i], path);
            if (connector != null && connector.WaterState == WaterStateEnum.WaterTurnOn)
            {
                connector.WaterState = WaterStateEnum.WaterFall;
                connector.waterFilling.StartWaterFall(connector);
                WaterFallTurnedOnEvent?.Invoke();
            }
        }
    }

    /// <summary>
    /// Clears the rotating flags before StartWater so that neighbours can reconnect. Only COMMON
    /// rotations are recorded, so an undo rotation is never undone again.
    /// </summary>
    private void OnRotateFinish(Shape shape, RotationType rotationType)
    {
        if (!GameManager.Instance.IsGenerationRoom)
        {
            SoundManager.Instance.PlaySound(AudioClipEnum.AqFinishRotate);
        }

        dust.OnRotateFinish(shape);
        foreach (var e in shape.GetExits().ToList())
        {
            e.InRotating = false;
        }

        // Listeners hear of the finished turn before StartWater reconnects any waterfalls.
        FinishRotateEvent?.Invoke(shape, rotationType);
        StartWater(shape);

        if (rotationType == RotationType.COMMON)
        {
            rotatedShapes.Add(shape);
        }
    }

    private void DrainConsistently()
    {
    }

    private void BreakChain()
    {
        // Example: an oldPath of A, B, C, D and a path of A, B give a Diff of C, D, and those
        // connectors are switched off below.
        Diff = path.Except(oldPath).Union(oldPath.Except(path)).ToList();
        for (int i = 0; i < Diff.Count; i++)
        {
            // A wet connector switches off and drains only if it is a valve; a final one also
            // raises ExitLostEvent.
            if (Diff[i].WaterState == WaterStateEnum.WaterTurnOn)
            {
                Diff[i].WaterState = WaterStateEnum.WaterTurnOff;
                if (Diff[i].IsValve)
                {
                    Diff[i].IsValve = false;
                    Diff[i].waterFilling.DrainFromConnector(Diff[i],slow: true);
                }

                if (Diff[i].IsFinal && ExitLostEvent != null)
                {
                    ExitLostEvent.Invoke();
                }
            }
            else if (Diff[i].WaterState == WaterStateEnum.WaterFall)
            {
                Diff[i].WaterState = WaterStateEnum.WaterTurnOff;
                // A falling final connector only raises ExitLostEvent; any other stops falling and
                // drains if it is a valve.
                if (Diff[i].IsFinal)
                {
                    if (ExitLostEvent != null)
                    {
                        ExitLostEvent.Invoke();
                    }
                }
                else
                {
                    WaterFallTurnOffEvent?.Invoke();
                    Diff[i].waterFilling.StopWaterFall(Diff[i]);

                    if (Diff[i].IsValve)
                    {
                        Diff[i].IsValve = false;
                        Diff[i].waterFilling.DrainFromConnector(Diff[i],slow: true);
                    }
                }
            }
        }
    }


    private void StartWaterFromZeroConnector()
    {
        // path restarts with only the starter, and later fills append to it.
        path = new List<ModuleConnector>();
        bool finded = false;
        // Only groupsList is searched, so a starter is found only on a piece with more than one
        // exit, and the first one found is used.
        for (int i = 0; i < groupsList.Count; i++)
        {
            for (int j = 0; j < groupsList[i].Count; j++)
            {
                if (groupsList[i][j].IsStarter)
                {
                    path.Add(groupsList[i][j]);
                    finded = true;
                    break;
                }
            }

            if (finded)
                break;
        }

        // With no starter, path stays empty and zeroConnector keeps its previous value.
        if (path.Count > 0)
        {
            zeroConnector = path[0];
            zeroConnector.WaterState = WaterStateEnum.WaterTurnOn;
            zeroConnector.transform.parent.GetComponentInChildren<WaterFilling>().FillFromConnector(zeroConnector, slow: false);
        }
    }

    public void StartWater(Shape shape)
    {
        // Each exit of the turned piece looks for a touching connector in path.
        var lst = shape.GetExits().ToList();
        int count = lst.Count;
        for (int i = 0; i < count; i++)
        {
            var connector = FindTheSameConnector(lst[i], path);
            if (connector != null)
            {
                // A waterfall there means water is waiting at this exit. The waterfall stops at
                // once, and the matching exit of this piece becomes a valve that fills and joins
                // path. Touching connectors that are on or off are left alone.
                if (connector.WaterState == WaterStateEnum.WaterFall)
                {
                    connector.WaterState = WaterStateEnum.WaterTurnOn;
                    connector.waterFilling.StopWaterFallInstantly(connector);
                    WaterFallTurnOffEvent?.Invoke();
                    lst[i].WaterState = WaterStateEnum.WaterTurnOn;
                    path.Add(lst[i]);
                    lst[i].IsValve = true;
                    lst[i].waterFilling.FillFromConnector(lst[i], slow: false);
                    WaterConnected?.Invoke();
                }
            }
        }
    }

    public void Dispose()
    {
        // Removes the handlers that InitConnections added, so InitConnections must have run first
        // for shapeList to be set.
        shapeList.ForEach(c =>
        {
            c.RotateFinishEvent -= OnRotateFinish;
            c.RotateStartEvent -= OnRotateStart;
            if (c.RefWaterAnim != null)
            {
                c.RefWaterAnim.ConnectorFilledEvent -= OnConnectorFilled;
            }
        });
    }


    private ModuleConnector FindTheSameConnector(ModuleConnector connector, List<ModuleConnector> modules)
    {
        // Returns the first connector in the list that touches the given one, which is the
        // neighbouring piece's exit, or null when nothing touches it.
        for (int i = 0; i < modules.Count; i++)
        {
            if (CompareTwoConnectors(modules[i], connector))
            {
                return modules[i];
            }
        }

        return null;
    }

    private bool CompareTwoConnectors(ModuleConnector connector1, ModuleConnector connector2)
    {
        // Height is ignored and only x and z count. A threshold of 0.1 on the squared distance is
        // about 0.32 units: dx 0.2 with dz 0.2 gives 0.08 and matches, while dx 0.3 with dz 0.1
        // gives exactly 0.1 and does not.
        float sqrDistance = ((connector1.transform.position.x - connector2.transform.position.x) *
                             (connector1.transform.position.x - connector2.transform.position.x) +
                             (connector1.transform.position.z - connector2.transform.position.z) *
                             (connector1.transform.position.z - connector2.transform.position.z));
        // A connector never matches itself, so searching a list that contains it finds its
        // neighbour instead.
        if (connector1 != connector2 && sqrDistance < 0.1f)
        {
            return true;
        }

        return false;
    }

    public float GetYAtSameConnector(ModuleConnector connector)
    {
        // Returns the water level of the wet connector touching this one, or -1 when nothing in
        // path touches it.
        var conn = FindTheSameConnector(connector, path);
        if (conn != null)
        {
            return conn.GetWaterLevel();
        }

        return -1;
    }

    private bool CheckForWaterInConnectedAq(ModuleConnector connector)
    {
        if (connector != null)
        {
            var lst = connector.GetComponentInParent<AbstractShape>()
                .GetExits().ToList();
            for (int i = 0; i < lst.Count; i++)
            {
                if (lst[i].WaterState == WaterStateEnum.WaterTurnOn)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void Undo()
    {
        if (rotatedShapes.Count > 0)
        {
            // The entry is removed only when the shape reports that the undo happened; otherwise
            // it stays for the next call.
            if (rotatedShapes.Last().Undo())
            {
                rotatedShapes.RemoveAt(rotatedShapes.Count - 1);
                GameManager.Instance.gameModeManager.Undo();
            }   
        }
    }

    /// <summary>
    /// Handler signatures for the events above; only the finish-rotate event carries data.
    /// </summary>
    public delegate void FinishRotateDelegate(Shape shape, RotationType rotationType);

    public delegate void WaterFallTurnOffDelegate();

    public delegate void WaterFallTurnedOnDelegate();

    public delegate void ExitFoundDelegate();

    public delegate void ExitLostDelegate();
}
