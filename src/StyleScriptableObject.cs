/*
 * Editor asset holding the game's shared look and feel: colours, sprites, materials, animation
 * curves and timings for buttons, level and chapter menus, stars, aqueduct rotation, camera,
 * dialogs, tutorial, seasons and water filling. The Odin Inspector FoldoutGroup and tooltip
 * attributes only arrange fields in the inspector, and CreateAssetMenu lets instances be created
 * from the asset menu.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "Style", menuName = "ScriptableObjects/Style", order = 1)]
public class StyleScriptableObject : ScriptableObject
{
    [FoldoutGroup("Buttons")]
    public float pressedScale;

    [FoldoutGroup("Buttons")]
    public Color buttonNormal;

    [FoldoutGroup("Buttons")]
    public Color buttonPressed;

    [FoldoutGroup("Buttons 3D")]
    public AnimationCurve buttonsCurve;

    [FoldoutGroup("Buttons 3D")]
    public Color button3DNormal;

    [FoldoutGroup("Buttons 3D")]
    public Color button3DPressed;

    [FoldoutGroup("Buttons 3D")]
    public Color button3DDisabled;

    [FoldoutGroup("Buttons 3D")]
    public float buttonsAnimDuration;

    [FoldoutGroup("Buttons 3D")]
    public float deltaPress;

    [FoldoutGroup("Buttons 3D")]
    public AnimationCurve buttonPulseCurve;

    /// <summary>
    /// One sprite array per level button state (open, passed, locked), each indexed by level number.
    /// </summary>
    [FoldoutGroup("Level buttons")]
    public Sprite[] levelsNormalSprites;
    
    [FoldoutGroup("Level buttons")]
    public Sprite[] levelsPassedSprites;
    
    [FoldoutGroup("Level buttons")]
    public Sprite[] levelsLockedSprites;
    [FoldoutGroup("Level buttons")]
    public Sprite[] levelLines;
    
    [FoldoutGroup("Chapters")]
    public float lightAttenuationOpen;
    [FoldoutGroup("Chapters")]
    public float lightAttenuationLocked;
    [FoldoutGroup("Chapters")]
    public Material chaptersMatTop;
    [FoldoutGroup("Chapters")]
    public Material chaptersMatBottom;
    [FoldoutGroup("Chapters")]
    public Material chaptersMatTopLocked;
    [FoldoutGroup("Chapters")]
    public Material chaptersMatBottomLocked;

    [FoldoutGroup("Stars")]
    public AnimationCurve starsInCurve;

    [FoldoutGroup("Stars")]
    public float singleStarAnimDuration;
    [FoldoutGroup("Stars"), Tooltip("Sprites to use in chapters menu")]
    public Sprite[] starsSprites;

    [FoldoutGroup("Aqueducts rotation")]
    public AnimationCurve rotationCurve;

    [FoldoutGroup("Camera")]
    public float cameraAnimDuration;

    [FoldoutGroup("Game Mode Indicators")]
    public AnimationCurve indicatorPulseCurve;

    [FoldoutGroup("Game Mode Indicators")]
    public float indicatorPulseDuration;

    [FoldoutGroup("Dialogs")]
    public float dialogDelay;
    
    [FoldoutGroup("Show and hide animations")]
    
    public AnimationCurve hideCurve;
    [FoldoutGroup("Show and hide animations")]
    public AnimationCurve showCurve;

    [FoldoutGroup("Tutorial")]
    public AnimationCurve tutorialPulseCurve;
    
    [FoldoutGroup("Seasons"), PropertyTooltipAttribute("Material that should be changed when season change")]
    public Material[] seasonsMaterialsToChange;
    
    [FoldoutGroup("Materials")]
    public Material aqueductMaterial;
    
    [FoldoutGroup("Aqueducts rotation")]
    public AnimationCurve liftCurve;

    [FoldoutGroup("Aqueducts rotation")]
    public AnimationCurve AOAlphaCurve;

    /// <summary>
    /// The only field outside a foldout group, so it appears ungrouped in the inspector.
    /// </summary>
    public GameObject boardPrefab;
    
    /// <summary>
    /// These defaults apply only to newly created assets; values saved in an existing asset
    /// override them.
    /// </summary>
    [FoldoutGroup("Aqueducts rotation")] public float rotationDuration = 0.15f;

    [FoldoutGroup("Aqueducts rotation")] public float liftHeight = 0.1f;
    
    [FoldoutGroup("Water filling")] public float speedIn = 1f;

    [FoldoutGroup("Water filling")] public float speedOut = 1f;

    // it is heights of water meshes
    [HideInInspector] public float yAtFullFilled = 0.05f;
    /// <summary>
    /// Hidden from the inspector but still serialized, so an asset keeps whatever values were saved
    /// in it.
    /// </summary>
    [HideInInspector] public float yBecomeVisible = 0.016f;
    /// <summary>
    /// The fill marks are fractions of the full height: 0.05 times 0.75 gives 0.0375, times 0.5
    /// gives 0.025, and times 0.25 gives 0.0125.
    /// </summary>
    [HideInInspector] public float yAt75pFill = 0.0375f;
    [HideInInspector] public float yAt50pFill = 0.025f;
    [HideInInspector] public float yAt25pFill = 0.0125f;
}
