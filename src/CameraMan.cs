/*
 * Animates the main orthographic camera between menu, level and transition framings while cloud
 * particles cover the scene changes. Awake derives cameraRate from the screen aspect, and every
 * target zoom passes through it, so screens narrower than 16:9 get a wider view. Each public entry
 * point builds a MoveCamera coroutine and hands it to StopOldAndStartNew, which keeps only one
 * camera animation running at a time. MoveCamera records where it started and, if it runs to the
 * end, the zoom it reached, so a restart can fly back.
 */
using System.Collections;
using UnityEngine;

public class CameraMan : MonoBehaviour {

    [SerializeField]
    CloudsParticles cloudsParticles;

    public Camera mainCamera;

    /// <summary>
    /// Position of the camera when the most recent MoveCamera began. OnClickRestart flies back to
    /// this point.
    /// </summary>
    Vector3 cameraLastPos;

    public float cameraRate { get; private set; }

    /// <summary>
    /// The 16:9 width-over-height ratio that the zoom values were tuned for.
    /// </summary>
    float referenceScreenProportion = 1.777777f;

    float zPosForNoAdsButton = -20;

    [SerializeField]
    AnimationCurve animationCurveIn;
    [SerializeField]
    AnimationCurve animationCurveOut;

    IEnumerator animation = null;

    [SerializeField]
    Vector3 startCameraPos;

    [System.NonSerialized]
    public float currentOrtSize;

    [System.NonSerialized]
    public bool isInStockPosition = true;

    public CloudsParticles clouds { get { return cloudsParticles; } }

    void Awake() {
        // Ratio of the reference aspect to the real one, clamped to 1..1.25. A 16:9 screen gives
        // 1. A 4:3 screen gives 1.7778/1.3333 = 1.333, clamped to 1.25, so a 4.6 zoom becomes
        // 5.75. A 2:1 screen gives 0.889, raised to 1.
        cameraRate = referenceScreenProportion / (((float)Screen.width) / ((float)Screen.height));
        if (cameraRate >= 1.25f)
            cameraRate = 1.25f;
        else if (cameraRate < 1f)
            cameraRate = 1f;
    }

    void Start() {
        AdjustCamerasToScreen();
        if (SceneController.Instance != null) {
            // Added in Start and removed in OnDisable, both only when a SceneController exists.
            SceneController.Instance.BeforeSceneUnload += BeforeSceneUnload;
        }
    }

    void OnDisable() {
        if (SceneController.Instance != null) {
            SceneController.Instance.BeforeSceneUnload -= BeforeSceneUnload;
        }
    }

    void BeforeSceneUnload(string name) {
        // Snaps the camera back to its start only when leaving the level scene at the final level
        // of a chapter.
        if (name == "LevelScene") {
            if (LevelLoader.Instance.IsTheFinalOfAChapter) {
                mainCamera.transform.position = startCameraPos;
            }
        }
    }

    float AdjustFloatToScreen(float ortSize) {
        return ortSize * cameraRate;
    }

    void AdjustCamerasToScreen() {
        if (mainCamera != null)
            mainCamera.orthographicSize = mainCamera.orthographicSize * cameraRate;
    }

    public void BeforeLoadLevel(Transform levelButton) {
        cloudsParticles.StartParticles();
        Vector3 to = mainCamera.transform.position;
        // When the camera is away from its start, it flies back there while zooming to 4.6 times
        // cameraRate behind the clouds.
        if (IsInStockPosition() == false)
            to = startCameraPos;
        StopOldAndStartNew(MoveCamera(mainCamera, mainCamera.transform.position, to, mainCamera.orthographicSize, AdjustFloatToScreen(4.6f), animationCurveIn, Style.Instance.style.cameraAnimDuration));
    }

    public void BeforeBackToMenu() {
        cloudsParticles.StartParticles();
        // Keeps the position and only zooms to the transition size.
        StopOldAndStartNew(MoveCamera(mainCamera, mainCamera.transform.position, mainCamera.transform.position, mainCamera.orthographicSize, AdjustFloatToScreen(4.6f), animationCurveIn, Style.Instance.style.cameraAnimDuration));
    }

    public void OnLevelPassed() {
        float delay = 0;
        Vector3 to = mainCamera.transform.position;
        float duration = Style.Instance.style.cameraAnimDuration;
        AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        // At a chapter's final level, the camera pans to the level's target point over 2.5 times
        // the normal duration, and the dialog clouds wait three dialog delays.
        if (LevelLoader.Instance.IsTheFinalOfAChapter) {

            to = LevelLoader.Instance.FinalLevelCameraMoveTo;
            duration *= 2.5f;
            curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            delay = (Style.Instance.style.dialogDelay)*3f;
        }
        // This coroutine runs on the clouds component, so replacing the camera animation does not
        // cancel it.
        cloudsParticles.StartCoroutine(cloudsParticles.StartParticlesForDialog(delay));
        StopOldAndStartNew(MoveCamera(mainCamera, mainCamera.transform.position, to, mainCamera.orthographicSize, AdjustFloatToScreen(4.2f), curve, duration));
    }

    /// <summary>
    /// After a load the camera is snapped to its start point first. The menu then zooms out from
    /// 4.6 to 5.5, and a level zooms in from 4.6 to 3.6, both scaled by cameraRate. Then the clouds
    /// are stopped so that SkyBecomeClear can follow.
    /// </summary>
    public void AfterLevelLoad(string sceneName) {
        if (sceneName.Equals("Menu")) {
            mainCamera.transform.position = startCameraPos;
            Vector3 to = mainCamera.transform.position;
            if(IsInStockPosition()==false)
            {
                to = startCameraPos;
            }
            if (mainCamera != null)
            {
                StopOldAndStartNew(MoveCamera(mainCamera, mainCamera.transform.position, to, AdjustFloatToScreen(4.6f), AdjustFloatToScreen(5.5f), animationCurveOut, Style.Instance.style.cameraAnimDuration));
            }
        }
        else if (sceneName.Equals("LevelScene")) {
            mainCamera.transform.position = startCameraPos;
            if (mainCamera != null) {
                StopOldAndStartNew(MoveCamera(mainCamera, mainCamera.transform.position, mainCamera.transform.position, AdjustFloatToScreen(4.6f), AdjustFloatToScreen(3.6f), animationCurveOut, Style.Instance.style.cameraAnimDuration));
            }
        }

        cloudsParticles.AdjustForTransition();
        cloudsParticles.StopParticles();
    }

    public void OnClickRestart() {
        if (mainCamera != null) {
            // cameraLastPos is read here as an argument, before the new MoveCamera overwrites it,
            // so the camera returns to where the previous animation started.
            StopOldAndStartNew(MoveCamera(mainCamera, mainCamera.transform.position, cameraLastPos, mainCamera.orthographicSize, AdjustFloatToScreen(3.6f), animationCurveOut, Style.Instance.style.cameraAnimDuration));
        }

        cloudsParticles.AdjustForTransition();
        cloudsParticles.StopParticles();
    }

    void FinishTransition() {
        cloudsParticles.AdjustForTransition();
        cloudsParticles.StopParticles();
    }



    IEnumerator MoveCamera(Camera camera, Vector3 from, Vector3 to, float ortSizeFrom, float ortSizeTo, AnimationCurve curve, float duration) {
        // StartCoroutine runs this part at once, up to the first yield, so the value is set before
        // the caller returns.
        cameraLastPos = camera.transform.position;
        float value = 0;
        while (value < duration) {
            value += Time.deltaTime;
            // Normalised progress fed through the curve. For example, 0.5 s into a 1 s move
            // evaluates the curve at 0.5.
            float t = value / duration;
            float val = curve.Evaluate(t);
            camera.transform.position = Vector3.Lerp(from, to, val);
            camera.orthographicSize = Mathf.Lerp(ortSizeFrom, ortSizeTo, val);
            yield return null;
        }
        // Compares only the lengths of startCameraPos and of this component's own transform
        // position, within 0.01, not the two vectors themselves.
        isInStockPosition = Mathf.Abs(startCameraPos.magnitude - this.transform.position.magnitude) <= 0.01f;
        currentOrtSize = ortSizeTo;
        // Position is set exactly to the target once time runs out. Zoom keeps its last
        // interpolated value.
        camera.transform.position = to;
    }

    bool IsInStockPosition() {
        return Mathf.Abs(startCameraPos.magnitude - this.transform.position.magnitude) <= 0.01f;
    }

    void StopOldAndStartNew(IEnumerator coroutine) {
        // A stopped animation leaves the camera partway. The next move starts from there, because
        // callers pass the current position as the start.
        if (animation != null)
            StopCoroutine(animation);
        animation = coroutine;
        StartCoroutine(animation);
    }

    public void TranslateToNoAdsButtons(bool direction) {
        if (direction) {
            Vector3 globalNoAdsPosition = mainCamera.transform.position;
            // Only depth changes, to -20. x and y stay where they are.
            globalNoAdsPosition.z = zPosForNoAdsButton;
            StopOldAndStartNew(MoveCamera(mainCamera, mainCamera.transform.position, globalNoAdsPosition, mainCamera.orthographicSize, mainCamera.orthographicSize, animationCurveOut, Style.Instance.style.cameraAnimDuration / 3));
        }
        else {
            StopOldAndStartNew(MoveCamera(mainCamera, mainCamera.transform.position, startCameraPos, mainCamera.orthographicSize, mainCamera.orthographicSize, animationCurveOut, Style.Instance.style.cameraAnimDuration / 3));
        }
    }

}
