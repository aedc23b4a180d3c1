/*
 * Turns a board piece 90 degrees per click, or back 90 degrees on undo, lifting it and fading its
 * shadow sprite along style curves. StartRotating and Undo share the rotating flag, so only one
 * turn runs at a time. Each turn pulls the mesh out of batching through SetStatic(false), animates
 * in Rotation, and then fires FinishRotateEvent tagged COMMON or UNDO. Fixed shape types never
 * turn, and StraightFixed pieces get a random mirroring on wake.
 */
using System.Collections;
using UnityEngine;

public class Shape : AbstractShape {
    public MeshFilter meshFilter;
    bool rotating = false;
    bool performingUndo = false;

    AbstractCell cell;
    WaitForSeconds delay;

    Coroutine coroutineSetStatic = null;

    SpriteRenderer spriteAO;

    void Awake() {
        // One cached 0.2 s wait, reused by every SetStatic call.
        delay = new WaitForSeconds(.2f);
        RandomizeStraightFixed();
    }

    void Start()
    {
        cell = GetComponentInParent<AbstractCell>();
        spriteAO = GetComponentInChildren<SpriteRenderer>();
    }

    void RandomizeStraightFixed() {
        if (ShapeType == ShapeTypeEnum.StraightFixed) {
            // The integer range excludes 4, so the value is 0 to 3. It picks one of four mirror
            // combinations on the x and z axes.
            int rndm = Random.Range(0, 4);
            Vector3 scale = Vector3.one;
            switch (rndm) {
                case 3:
                    scale = new Vector3(-1, 1, -1);
                    break;
                case 2:
                    scale = new Vector3(-1, 1, 1);
                    break;
                case 1:
                    scale = new Vector3(1, 1, -1);
                    break;
                case 0:
                    scale = new Vector3(1, 1, 1);
                    break;
            }
            meshFilter.transform.localScale = scale;
        }
    }

    /// <summary>
    /// With enable true, waits 0.2 s and then adds the mesh to the board batch. With enable false,
    /// it immediately hands the mesh to the batcher's rotate call with the direction flag, which is
    /// false for undo.
    /// </summary>
    IEnumerator SetStatic(bool enable, bool cw) {
        if (enable) {
            yield return delay;
            if (BoardManager.Instance.boardBatching != null)
                BoardManager.Instance.boardBatching.AddToBatch(meshFilter.gameObject);
        }
        else {
            if (BoardManager.Instance.boardBatching != null)
                BoardManager.Instance.boardBatching.RotateShapeMesh(meshFilter.gameObject, cw);
        }
        yield return null;
    }

    public void StartRotate() {
        rotating = true;
    }

    public void ApplyRotation() {
        rotating = false;
    }

    public void FinishRotate() {
        ApplyRotation();
        FireRotateFinishEvent();

        StartSetStaticCoroutine(SetStatic(true, true));
    }

    /// <summary>
    /// Stops any pending SetStatic, so a delayed add-to-batch cannot land after a new turn has
    /// begun.
    /// </summary>
    void StartSetStaticCoroutine(IEnumerator coroutine) {
        if (coroutineSetStatic != null)
            StopCoroutine(coroutineSetStatic);
        coroutineSetStatic = StartCoroutine(coroutine);
    }

    void FireRotateFinishEvent() {
        FinishRotateEvent(this, performingUndo ? RotationType.UNDO : RotationType.COMMON);
    }

    public void StartRotating() {
        // Ignored for cells with link type NONE, or while the game is not running.
        if (cell.LinkType == LinkTypeEnum.NONE)
            return;
        if (GameManager.Instance.gameRunning == false)
            return;

        if (ShapeType != ShapeTypeEnum.StraightFixed &&
            ShapeType != ShapeTypeEnum.CornerFixed &&
            ShapeType != ShapeTypeEnum.TeeFixed &&
            !rotating) {

            performingUndo = false;

            StartSetStaticCoroutine(SetStatic(false, true));

            StartRotateEvent(this);
            StartCoroutine(Rotation());
            rotating = true;
        }
    }

    public void OnClick() {
        if (rotating == false) {
            if(PowerManager.Instance !=null)
                PowerManager.Instance.Action();
            StartRotating();
        }
    }

    protected IEnumerator Rotation() {
        float duration = Style.Instance.style.rotationDuration;
        float elapsed = 0;

        Vector3 rotation = transform.localEulerAngles;

        float prevRotationProgress = 0;

        Vector3 displacement = transform.localPosition;
        float prevDisplacement = 0;

        while (elapsed < duration) {
            elapsed += Time.deltaTime;
            if (elapsed > duration)
                elapsed = duration;
            // Turns the curve into degrees, negated for undo. Only the change since the last frame
            // is added, so a curve ending at 1 adds exactly 90 degrees to the starting angle.
            // Clamping elapsed makes the last frame evaluate at t = 1.
            float rotationProgress = Style.Instance.style.rotationCurve.Evaluate(Mathf.Clamp01(elapsed / duration)) * 90 * (performingUndo ? -1 : 1);
            rotation.y += rotationProgress - prevRotationProgress;
            transform.localEulerAngles = rotation;

            float displacementProgress = Style.Instance.style.liftCurve.Evaluate(Mathf.Clamp01(elapsed / duration)) * Style.Instance.style.liftHeight;
            displacement.y += displacementProgress - prevDisplacement;
            transform.localPosition = displacement;

            // The shadow sprite moves down in world space by the same change that lifts the piece.
            Vector3 tmpPosAO = spriteAO.transform.position;
            tmpPosAO.y -= displacementProgress - prevDisplacement;
            spriteAO.transform.position = tmpPosAO;

            Color tmpColorAO = spriteAO.color;
            tmpColorAO.a = Style.Instance.style.AOAlphaCurve.Evaluate(Mathf.Clamp01(elapsed / duration));
            spriteAO.color = tmpColorAO;

            prevRotationProgress = rotationProgress;
            prevDisplacement = displacementProgress;
            yield return null;
        }
        rotating = false;
        // The event is tagged with the current undo flag before the flag is cleared.
        FinishRotateEvent(this, performingUndo ? RotationType.UNDO : RotationType.COMMON);
            performingUndo = false;
    }

    /// <summary>
    /// Returns false, doing nothing, while a turn is running. Unlike StartRotating, it skips the
    /// fixed-type, link and game-running checks.
    /// </summary>
    public bool Undo() {
        if (rotating == false) {
            performingUndo = true;

            StartSetStaticCoroutine(SetStatic(false, false));

            StartRotateEvent(this);
            StartCoroutine(Rotation());
            rotating = true;
            return true;
        }
        else
            return false;
    }

}
