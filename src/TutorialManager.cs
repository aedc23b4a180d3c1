/*
 * Runs the first-chapter tutorial. A PlayerPrefs flag decides whether it is active. While it is,
 * hints point at board sections after the sky clears, and the first listed aqueduct cell pulses
 * until water connects. Handlers are hooked up in Start only for chapter 0 with the tutorial on,
 * and removed in OnDisable while the scene controller exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Maps each listed board cell index to whether it still awaits a rotation; an entry turns
    /// false once the player rotates that cell.
    /// </summary>
    Dictionary<int, bool> tutorialSegments = new Dictionary<int, bool>();

    [SerializeField]
    List<int> aqueductIndex;

    [SerializeField]
    ParticleSystem tutorialPs;

    [SerializeField]
    Animation animation;

    public bool Tutorial
    {
        // Defaults to on when the key has never been saved.
        get { return PlayerPrefs.GetInt("tutorial", 1) == 1; }
        set
        {
            if (value) PlayerPrefs.SetInt("tutorial", 1); else PlayerPrefs.SetInt("tutorial", 0);
        }
    }


    void Start()
    {

        foreach (var item in aqueductIndex)
        {
            // Dictionary.Add throws on a repeated index, so aqueductIndex must not contain
            // duplicates.
            tutorialSegments.Add(item, true);
        }

        if (SaveManager.Instance.ChaptersData == null)
        {
            Tutorial = true;
        }
        else if (SaveManager.Instance.CurrentChapterNum > 0 || SaveManager.Instance.ChaptersData.Count > 1)
        {
            // Progress past chapter 0 or more than one saved chapter turns the tutorial off;
            // otherwise the stored flag is kept.
            Tutorial = false;
        }

        if (SaveManager.Instance.CurrentChapterNum == 0 && Tutorial)
        {
            SceneController.Instance.cameraMan.clouds.SkyBecomeClear += OnSkyBecomeClear;
            ConnectionManager.Instance.FinishRotateEvent += OnFinishRotateEvent;
            ConnectionManager.Instance.WaterConnected += OnWaterConnected;
        }
    }

    void OnDisable()
    {
        if (SceneController.Instance)
        {
            if (SceneController.Instance.cameraMan.clouds != null) SceneController.Instance.cameraMan.clouds.SkyBecomeClear -= OnSkyBecomeClear;
            if (ConnectionManager.Instance != null)
            {
                ConnectionManager.Instance.FinishRotateEvent -= OnFinishRotateEvent;
                ConnectionManager.Instance.WaterConnected -= OnWaterConnected;
            }

            StopAllCoroutines();
        }
    }

    void OnWaterConnected()
    {
        if (SaveManager.Instance.CurrentChapterNum == 0 && Tutorial)
        {
            // aqueductIndex[0] is the cell whose shape pulses, so the list must not be empty.
            var shape = BoardManager.Instance.boardCellList[aqueductIndex[0]].GetComponentInChildren<Shape>();
            if (shape != null)
            {
                var animator = shape.meshFilter.GetComponent<Board.Shapes.ShapeTutorialAnimator>();
                if (animator != null)
                {
                    animator.StopImmediatelyPulseAnimation();
                    animator.enabled = false;
                }
            }
        }
    }

    void OnFinishRotateEvent(Shape shape, RotationType rotationType)
    {
        // The parent's sibling index of the shape is its board cell index.
        int siblingIndex = shape.transform.parent.GetSiblingIndex();
        if (aqueductIndex.Contains(siblingIndex))
        {
            tutorialSegments[siblingIndex] = false;
        }
    }


    void OnSkyBecomeClear()
    {
        if (SaveManager.Instance.CurrentChapterNum == 0 && Tutorial)
        {
            StartCoroutine(StartTutorialAnimation());
            var pulse = BoardManager.Instance.boardCellList[aqueductIndex[0]].GetComponentInChildren<Board.Shapes.ShapeTutorialAnimator>();
            if (pulse != null) pulse.StartPulseAnimation();
        }
    }

    IEnumerator StartTutorialAnimation()
    {
        // The first hint waits 6 + 4 × level seconds, e.g. 14 s at level 2, and the same wait
        // separates each later hint.
        int time = 4 * LevelLoader.Instance.LevelNumber;

        WaitForSeconds wait = new WaitForSeconds(6 + time);

        yield return wait;

        // Each pass moves the particle system to the section, offset one unit along its own x
        // axis, plays both effects and waits. The loop ends when the board returns null.
        Transform t = BoardManager.Instance.GetNextSectionForHint();

        do
        {
            if (t != null)
            {
                Vector3 pos = t.position;
                animation.Play();
                tutorialPs.transform.position = pos;
                tutorialPs.transform.Translate(1, 0f, 0f, Space.Self);
                tutorialPs.Play();
                yield return wait;
            }

            t = BoardManager.Instance.GetNextSectionForHint();

        } while (t != null);

        yield return null;
    }
}
