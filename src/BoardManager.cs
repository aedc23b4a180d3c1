/*
 * Builds, edits and saves a grid-based pipe puzzle board. One instance loads a
 * LevelScriptableObject by creating one cell per grid entry under boardHolder, offset so the grid
 * is centred, and raises BoardLoadingFinishedEvent when done; SaveToScriptableObj reverses this by
 * reading the holder's children back into a new asset. Entries on the ring at -1 or at the column
 * or row count get the border prefab, and their In or Out link marks one connector as starter or
 * final. Hint and step counting compare current shape rotations with a solution asset loaded by
 * chapter and level, matching cells by list index, so child order must follow the solution grid
 * order.
 */
using UnityEngine;
using System;
using System.Collections.Generic; //Allows us to use Lists.
using System.Linq;
using Random = UnityEngine.Random; //Tells Random to use the Unity Engine random number generator.
using VoxelBusters.AssetStoreProductUtility;
using EZ_Pooling;
using Sirenix.OdinInspector;

public class BoardManager : MonoBehaviour {

    [Serializable]
    public class Count {
        public int Minimum; //Minimum value for our Count class.
        public int Maximum; //Maximum value for our Count class.


        //Assignment constructor.
        public Count (int min, int max) {
            Minimum = min;
            Maximum = max;
        }

    }

    
    [FoldoutGroup ("Level Properties"), HideLabel]
    public Coomon.LevelAndChapterNum levelId;
    [FoldoutGroup ("Level Properties")]
    public LevelScriptableObject level;

    [FoldoutGroup ("Board properties")]
    public int columns = 8;
    [FoldoutGroup ("Board properties")]
    public int rows = 6;

    [FoldoutGroup ("Board properties")]
    public Transform boardHolder;
    [FoldoutGroup ("Board properties")]
    public List<GameObject> boardCellList; //A variable to store the items to create from the board

    [FoldoutGroup ("Prefabs")]
    public GameObject cellPrefab;
    [FoldoutGroup ("Prefabs")]
    public GameObject borderCellPrefab;

    /// <summary>
    /// Offset subtracted from grid coordinates when placing cells and added back when saving; for 8
    /// columns and 6 rows it is (3.25, 0, 2.25), so grid (0,0) sits at local (-3.25, 0, -2.25).
    /// </summary>
    Vector3 alignmentIncVector { get {
            return new Vector3 (columns / 2f - 0.75f, 0, rows / 2f - 0.75f);
        }
    }

    /// <summary>
    /// Grid coordinates filled by InitialiseList, border ring included; RandomPosition removes each
    /// entry it picks so none is reused.
    /// </summary>
    private List<Vector3> gridPosition = new List<Vector3> ();//A list of the possible position that a sigle item can spawn

    public static BoardManager Instance;

    GameObject lastEnvironment;
    [NonSerialized]
    public BoardBatching boardBatching;

    /// <summary>
    /// The first BoardManager becomes Instance; any later one destroys its own GameObject.
    /// </summary>
    void Awake () {
        if (Instance == null) {
            Instance = this;
        } else if (Instance != this) {
            Destroy (gameObject);
        }
    }

    private void Start () {
        boardBatching = GetComponent<BoardBatching> ();
    }

    /// <summary>
    /// Lays out a blank board. The indices run from -1 to columns and from -1 to rows, which adds a
    /// one-cell border ring; for example 8 by 6 gives 10 by 8 = 80 cells, 48 inner and 32 border.
    /// </summary>
    void InitialiseList () {
        gridPosition.Clear ();

        boardCellList = new List<GameObject> ();

        Vector3 alignmentInc = alignmentIncVector;

        for (int i = -1; i <= columns; i++) {
            for (int j = -1; j <= rows; j++) {

                Vector3 gridPos = new Vector3 (i, 0, j);
                gridPosition.Add (gridPos);
                GameObject toInstantiate;
                // Any coordinate on the outer ring takes the border prefab.
                if (i == columns || j == rows || i == -1 || j == -1) {
                    toInstantiate = InstantiateCell (borderCellPrefab);
                } else {
                    toInstantiate = InstantiateCell (cellPrefab);
				}

				// Position and rotation are set while the cell has no parent, so they act in world
				// space; SetParent then keeps that world pose.
				toInstantiate.transform.localPosition = gridPos - alignmentInc;
				toInstantiate.transform.localEulerAngles = Vector3.zero;
				toInstantiate.transform.SetParent (boardHolder);

				boardCellList.Add (toInstantiate);


            }

        }
    }

    /// <summary>
    /// Reloads the level assigned in the inspector.
    /// </summary>
    public void LoadFromScriptableObj () {
        LoadFromScriptableObj (level);
    }

    public event BoardLoadingFinished BoardLoadingFinishedEvent;
    public delegate void BoardLoadingFinished ();

    /// <summary>
    /// Replaces the current board with pLevel's grid. An existing holder is emptied; without one, a
    /// holder is created from the style's board prefab. Every entry becomes a cell whose type and
    /// link are set through SetType before it is placed.
    /// </summary>
    public void LoadFromScriptableObj (LevelScriptableObject pLevel) {
        levelId = pLevel.id;
        level = pLevel;
        boardCellList.Clear ();

        if (boardHolder != null) {
            ToEmptyBoard ();
        } else {
			boardHolder = Instantiate(Style.Instance.style.boardPrefab, Vector3.zero, Quaternion.identity).transform;
        }

        // Columns and rows must be assigned before alignmentInc is read, because the offset is
        // computed from them.
        columns = pLevel.Cols;
        rows = pLevel.Rows;

        Vector3 alignmentInc = alignmentIncVector;

        for (int i = 0; i < pLevel.LevelGrid.Count; i++) {
            GameObject toInstantiate;
            // A coordinate of -1 or equal to Cols or Rows lies on the border ring.
            if (pLevel.LevelGrid[i].Position.x == -1 || pLevel.LevelGrid[i].Position.z == -1
                || pLevel.LevelGrid[i].Position.x == pLevel.Cols || pLevel.LevelGrid[i].Position.z == pLevel.Rows
                ) {

                toInstantiate = InstantiateCell (borderCellPrefab);
                toInstantiate.GetComponent<AbstractCell> ().SetType (pLevel.LevelGrid[i].ShapeType, pLevel.LevelGrid[i].LinkType);
                toInstantiate.transform.localPosition = pLevel.LevelGrid[i].Position - alignmentInc;
                toInstantiate.transform.localEulerAngles = pLevel.LevelGrid[i].Rotation;
                toInstantiate.transform.SetParent (boardHolder);
                // This runs after the cell is placed, so the distance test sees its board position
                // and overwrites the starter or final marks that SetType made while the cell was
                // still unplaced.
                if (pLevel.LevelGrid[i].LinkType == LinkTypeEnum.Out) {
					ModuleConnector[] exits = toInstantiate.GetComponentInChildren<AbstractShape> ().GetExits ();
					// isFirst is true when exit 0 lies farther from the holder than exit 1; the
					// farther connector is marked final here and starter in the In branch. Exits 0
					// and 1 must both exist.
					bool isFirst = Vector3.Magnitude(exits[0].transform.position - boardHolder.position) > Vector3.Magnitude(exits[1].transform.position - boardHolder.position);
					exits [0].IsFinal = isFirst;
					exits [1].IsFinal = !isFirst;
				} else if (pLevel.LevelGrid[i].LinkType == LinkTypeEnum.In) {
					ModuleConnector[] exits = toInstantiate.GetComponentInChildren<AbstractShape> ().GetExits ();
					bool isFirst = Vector3.Magnitude(exits[0].transform.position - boardHolder.position) > Vector3.Magnitude(exits[1].transform.position - boardHolder.position);
					exits [0].IsStarter = isFirst;
					exits [1].IsStarter = !isFirst;
				}
                boardCellList.Add (toInstantiate);

            } else {

                toInstantiate = InstantiateCell (cellPrefab);
                toInstantiate.GetComponent<AbstractCell> ().SetType (pLevel.LevelGrid[i].ShapeType, pLevel.LevelGrid[i].LinkType);
                // Appending the grid index gives each inner cell a distinct name in the hierarchy.
                toInstantiate.name = toInstantiate.name + i;
                toInstantiate.transform.localPosition = pLevel.LevelGrid[i].Position - alignmentInc;
                toInstantiate.transform.localEulerAngles = pLevel.LevelGrid[i].Rotation;
                toInstantiate.transform.SetParent (boardHolder);

                boardCellList.Add (toInstantiate);
            }

        }

        // Subscribers are notified only after every cell has been created and parented.
        if (BoardLoadingFinishedEvent != null) {
            BoardLoadingFinishedEvent ();
        }

    }

    /// <summary>
    /// Rebuilds boardCellList from the holder's children first, so the saved order follows the
    /// hierarchy. Each cell is turned back into grid coordinates by adding alignmentIncVector; on
    /// an 8 by 6 board, local (-3.25, 0, -2.25) saves as (0, 0, 0). CreateInstance only makes the
    /// asset in memory.
    /// </summary>
    public LevelScriptableObject SaveToScriptableObj () {
        UpdateCellsList ();
        // The type is given by name; the as-cast yields null if that name does not resolve to a
        // LevelScriptableObject.
        var levelScriptableObj = ScriptableObject.CreateInstance ("LevelScriptableObject") as LevelScriptableObject;

        List <ScriptableObjStruct> cellList = new List<ScriptableObjStruct> ();

        for (int i = 0; i < boardCellList.Count; i++) {

            ScriptableObjStruct theCell = new ScriptableObjStruct ();
            theCell.Position = boardCellList[i].transform.localPosition + alignmentIncVector;
            theCell.Rotation = boardCellList[i].transform.localEulerAngles;
            theCell.ShapeType = boardCellList[i].GetComponent<AbstractCell> ().ShapeType;
            theCell.LinkType = boardCellList[i].GetComponent<AbstractCell> ().LinkType;

            cellList.Add (theCell);

        }

        levelScriptableObj.id.LevelNum = levelId.LevelNum;
        levelScriptableObj.id.ChapterNum = levelId.ChapterNum;
        levelScriptableObj.LevelGrid = cellList;
        levelScriptableObj.Rows = rows;
        levelScriptableObj.Cols = columns;
        return levelScriptableObj;
    }

    /// <summary>
    /// Takes a snapshot of the board as a solution. A cell keeps its shape type only if it has a
    /// Shape and every non-null connector of that shape's water animation is WaterTurnOn; otherwise
    /// it is saved as Empty, and the hint and step methods skip Empty solution cells.
    /// </summary>
    private LevelScriptableObject SaveLevelSolutionToScriptableObj () {
        UpdateCellsList ();
        var levelScriptableObj = ScriptableObject.CreateInstance ("LevelScriptableObject") as LevelScriptableObject;

        List<ScriptableObjStruct> cellList = new List<ScriptableObjStruct> ();

        for (int i = 0; i < boardCellList.Count; i++) {

            ScriptableObjStruct theCell = new ScriptableObjStruct ();

            var cell = boardCellList[i].GetComponent<AbstractCell> ();
            bool isCorrect = true;
            Shape shape = cell.GetComponentInChildren<Shape> ();
            if (shape != null) {

                foreach (var connector in shape.RefWaterAnim.moduleConnectors) {
                    if (connector != null) {
                        isCorrect &= connector.WaterState == WaterStateEnum.WaterTurnOn;
                    }

                }
            } else {
                isCorrect = false;
            }
            theCell.Position = boardCellList[i].transform.localPosition + alignmentIncVector;
            // When a shape exists, its world rotation is stored because shapes turn apart from
            // their cell; this is the value the hint methods compare with the cell's first child's
            // world Y angle.
            theCell.Rotation = shape != null?shape.transform.eulerAngles : boardCellList[i].transform.localEulerAngles;
            theCell.ShapeType = isCorrect ? cell.ShapeType : ShapeTypeEnum.Empty;
            theCell.LinkType = cell.LinkType;

            cellList.Add (theCell);

        }

        levelScriptableObj.id.LevelNum = levelId.LevelNum;
        levelScriptableObj.id.ChapterNum = levelId.ChapterNum;
        levelScriptableObj.LevelGrid = cellList;
        levelScriptableObj.Rows = rows;
        levelScriptableObj.Cols = columns;
        return levelScriptableObj;
    }

    void BoardSetup () {
        for (int x = 0; x < columns; x++) {
            for (int y = 0; y < rows; y++) {

            }
        }
    }

    /// <summary>
    /// Snaps each cell's Y rotation to the nearest multiple of 90; for example 97 becomes 90 and
    /// 89.9 becomes 90.
    /// </summary>
    public void NormalizeCellsRotation () {
        for (int i = 0; i < boardCellList.Count; i++) {
            // localEulerAngles reports 0 to 360, so mod is in [0, 90). A value above 45 becomes
            // negative so the snap goes up; exactly 45 stays positive, so 135 snaps down to 90.
            var mod = boardCellList[i].transform.localEulerAngles.y % 90;
            if (mod > 45)
                mod -= 90;
            if (mod != 0) {
                Vector3 rot = new Vector3 (boardCellList[i].transform.localEulerAngles.x, boardCellList[i].transform.localEulerAngles.y - mod, boardCellList[i].transform.localEulerAngles.z);
                boardCellList[i].transform.localEulerAngles = rot;

                Debug.Log ("normalized: " + mod);
            }
        }
    }

    //RandomPosition returns a random position from our list gridPosition.
    Vector3 RandomPosition () {
        //Declare an integer randomIndex, set it's value to a random number between 0 and the count of items in our List gridPosition.
        int randomIndex = Random.Range (0, gridPosition.Count);

        //Declare a variable of type Vector3 called randomPosition, set it's value to the entry at randomIndex from our List gridPosition.
        Vector3 randomPosition = gridPosition[randomIndex];

        //Remove the entry at randomIndex from the list so that it can't be re-used.
        gridPosition.RemoveAt (randomIndex);

        //Return the randomly selected Vector3 position.
        return randomPosition;
    }

    //LayoutObjectAtRandom accepts an array of game objects to choose from along with a minimum and maximum range for the number of objects to create.
    void LayoutObjectAtRandom (GameObject[] tileArray, int min, int max) {
        //Choose a random number of objects to instantiate within the minimum and maximum limits
        int objectCount = Random.Range (min, max + 1);

        //Instantiate objects until the randomly chosen limit objectCount is reached
        for (int i = 0; i < objectCount; i++) {

            //Choose a position for randomPosition by getting a random position from our list of available Vector3s stored in gridPosition
            Vector3 randomPosition = RandomPosition ();

            //Choose a random tile from tileArray and assign it to tileChoice
            GameObject tileChoice = tileArray[Random.Range (0, tileArray.Length)];

            //Instantiate tileChoice at the position returned by RandomPosition with no change in rotation
            Instantiate (tileChoice, randomPosition, Quaternion.identity);
        }
    }

    //SetupScene initializes our level and calls the previous functions to lay out the game board
    public void GenerateBoard () {
        // Does nothing without a holder; the new cells come from InitialiseList, which also resets
        // boardCellList and gridPosition.
        if (boardHolder != null) {
            ToEmptyBoard ();
            BoardSetup ();
            InitialiseList ();

        }
    }

    /// <summary>
    /// Runs backwards so the remaining indices stay valid while DestroyImmediate removes children
    /// at once. Edit mode cannot use Destroy, which in play mode removes objects at the end of the
    /// frame.
    /// </summary>
    void ToEmptyBoard () {

        if (boardHolder.childCount > 0) {
            for (int i = boardHolder.childCount - 1; i >= 0; i--) {

                if (!Application.isPlaying && Application.isEditor) {
                    DestroyImmediate (boardHolder.GetChild (i).gameObject);
                } else {
                    Destroy (boardHolder.GetChild (i).gameObject);
                }

            }
        }
    }

    /// <summary>
    /// Swaps a cell for a fresh cellPrefab instance with the same sibling index, pose, shape type
    /// and link type, and keeps its slot in boardCellList. The index is read before anything
    /// changes; a cell missing from the list gives -1, and RemoveAt then throws.
    /// </summary>
    public void UpdateCell (Cell cell) {

        var localPosition = cell.transform.localPosition;
        var localEulerAngles = cell.transform.localEulerAngles;
        var shapeType = cell.ShapeType;
        int index = boardCellList.IndexOf (cell.gameObject);

        GameObject toInstantiate = InstantiateCell (cellPrefab);

        toInstantiate.transform.SetParent (boardHolder);
        // Keeping the sibling index keeps the hierarchy order that UpdateCellsList and the
        // solution comparison rely on.
        toInstantiate.transform.SetSiblingIndex (cell.transform.GetSiblingIndex ());
        // The pose is set after parenting, so these values are local to boardHolder.
        toInstantiate.transform.localPosition = localPosition;
        toInstantiate.transform.localEulerAngles = localEulerAngles;
        toInstantiate.GetComponent<Cell> ().SetType (shapeType, cell.LinkType);

        boardCellList.RemoveAt (index);
        boardCellList.Insert (index, toInstantiate);

        if (!Application.isPlaying && Application.isEditor) {
            DestroyImmediate (cell.gameObject);
        } else {
            Destroy (cell.gameObject);
        }

    }

    private GameObject InstantiateCell (GameObject prefab) {

        return Instantiate (prefab);
    }

    /// <summary>
    /// Rebuilds boardCellList from the holder's children in sibling order. The save and hint
    /// methods call it first so that list index i is the i-th child. Without a holder it only logs
    /// a warning and leaves the list unchanged.
    /// </summary>
    public void UpdateCellsList () {
        if (boardHolder != null) {
            int childCount = boardHolder.transform.childCount;
            boardCellList.Clear ();

            for (int i = 0; i < childCount; i++) {

                boardCellList.Add (boardHolder.transform.GetChild (i).gameObject);

            }
        } else {
            Debug.LogWarning ("Board Holder == null");
        }

    }

    /// <summary>
    /// Empties every cell's shape but keeps each link type from the loaded level. Child i is paired
    /// with level.LevelGrid[i], so the grid needs at least as many entries as the holder has
    /// children, in the same order.
    /// </summary>
    public void ClearAllCells () {
        if (boardHolder != null) {
            int childCount = boardHolder.transform.childCount;

            for (int i = 0; i < childCount; i++) {
                boardHolder.transform.GetChild (i).gameObject.GetComponent<AbstractCell> ().SetType (ShapeTypeEnum.Empty, level.LevelGrid[i].LinkType);

            }
        }

    }

    /// <summary>
    /// Turns each non-fixed cell by a random 0, 90, 180 or 270 degrees about Y, added to its
    /// current rotation; fixed corner, straight and tee cells keep their rotation.
    /// </summary>
    public void RandomizeCells () {
        Cell[] cells = boardHolder.GetComponentsInChildren<Cell> ();
        float[] rotations = new float[] { 0f, 90f, 180f, 270f };
        for (int i = 0; i < cells.Length; i++) {
            if (cells[i].ShapeType != ShapeTypeEnum.CornerFixed &&
                cells[i].ShapeType != ShapeTypeEnum.StraightFixed &&
                cells[i].ShapeType != ShapeTypeEnum.TeeFixed) {

                var angle = rotations[Random.Range (0, rotations.Length)];
                cells[i].transform.Rotate (0, angle, 0);

            }
        }

    }
    public event RestartDelegate RestartEvent;
    public delegate void RestartDelegate ();

    /// <summary>
    /// Sets the local rotation of each cell's first child, and of that child's own first child,
    /// back to zero, then raises RestartEvent. Any cell with a child needs a grandchild as well.
    /// </summary>
    public void Restart () {
        for (int i = 0; i < boardCellList.Count; i++) {
            if (boardCellList[i].transform.childCount > 0) {

                var child = boardCellList[i].transform.GetChild (0);
                child.localEulerAngles = Vector3.zero;
                child.transform.GetChild (0).localEulerAngles = Vector3.zero;
            }
        }

        if (RestartEvent != null) {
            RestartEvent ();
        }
    }

    /// <summary>
    /// Asset names follow Level_{chapter}_{level}; Resources.Load returns null when no asset has
    /// that name.
    /// </summary>
    LevelScriptableObject GetLevel (int chapter, int level) {
        return Resources.Load<LevelScriptableObject> ("Level_" + chapter + "_" + level);
    }

    LevelScriptableObject GetLevelSolution (int chapter, int level) {
        return Resources.Load<LevelScriptableObject> ("LevelSolutions/Level_" + chapter + "_" + level);
    }

    GameObject GetLevelEnvironment (int chapter, int level) {
        return Resources.Load ("Levels_environments/level_" + chapter + "_" + level, typeof (GameObject)) as GameObject;
    }

    /// <summary>
    /// Counts the 90-degree turns still needed by comparing each cell's first-child world Y angle
    /// with the solution entry at the same index. A difference of 45 or less counts as solved.
    /// Returns 0 when no solution asset exists.
    /// </summary>
    public int HowMuchStepsLeftToWin () {
        UpdateCellsList ();
        var levelSol = GetLevelSolution (this.levelId.ChapterNum, this.levelId.LevelNum);

        int result = 0;
        if (levelSol != null) {
            for (int i = 0; i < boardCellList.Count; i++) {
                if (boardCellList[i].transform.childCount > 0 && levelSol.LevelGrid[i].ShapeType != ShapeTypeEnum.Empty) {
                    var child = boardCellList[i].transform.GetChild (0);
                    // Adding 0.5 and truncating rounds each angle to whole degrees; for example
                    // current 89.7 and target 0 give 90 - 0 = 90.
                    int tempDif = Mathf.Abs((int) (child.eulerAngles.y + 0.5f)- (int)(levelSol.LevelGrid[i].Rotation.y + 0.5f));
                    if(tempDif > 45)
                    {
                      if(levelSol.LevelGrid[i].ShapeType == ShapeTypeEnum.Corner || levelSol.LevelGrid[i].ShapeType == ShapeTypeEnum.Tee)
                      {

                        // A shape rotated past its target needs 360 minus the difference; for
                        // example current 270, target 0 gives (360-270)/90 = 1.
                        if(child.eulerAngles.y > levelSol.LevelGrid[i].Rotation.y ) {
                            tempDif = 360 - tempDif;
                        }
                        // The modulo maps a full 360 difference to 0. For current 90 and target
                        // 180 the difference stays 90, one step; for current 180 and target 90 it
                        // becomes 270, three steps.
                        tempDif  %= 360;
                        result += tempDif / 90;
                      }
                      // A straight pipe is unchanged by 180 degrees, so a difference of 180 counts
                      // as solved, while 90 or 270 counts as one step.
                      if(levelSol.LevelGrid[i].ShapeType == ShapeTypeEnum.Straight)
                      {
                          if(tempDif % 180 > 0)
                            result += 1;
                      }
                    }

                }

            }
        }
        return result;
    }

    /// <summary>
    /// Returns the first cell in list order whose shape is more than 45 degrees off the solution,
    /// where a full turn, and for a straight pipe a half turn, counts as no difference; or null if
    /// none or no solution asset.
    /// </summary>
    public Transform GetNextSectionForHint () {
        UpdateCellsList ();
        var levelSol = GetLevelSolution (this.levelId.ChapterNum, this.levelId.LevelNum);

        if (levelSol != null) {
            for (int i = 0; i < boardCellList.Count; i++) {
                // Adding 45 before the modulo allows up to 45 degrees of tolerance on either side.
                // For a straight pipe at 270 with target 90, (180 + 45) % 180 = 45, which is not
                // above 90, so the cell is skipped; a corner at 0 with target 90 gives 135 and is
                // returned.
                if (boardCellList[i].transform.childCount > 0 && levelSol.LevelGrid[i].ShapeType != ShapeTypeEnum.Empty &&
                (Mathf.Abs((int) (boardCellList[i].transform.GetChild (0).eulerAngles.y + 0.5f) - (int) (levelSol.LevelGrid[i].Rotation.y + 0.5f)) + 45) % (levelSol.LevelGrid[i].ShapeType == ShapeTypeEnum.Straight ? 180 : 360) > 90) {
                    return boardCellList[i].transform;
                }

            }
        }
        return null;
    }

}
