/*
 * Drives the water of the AbstractShape on this object from GameManager win, restart and lose
 * events, with behaviour split by isIn.
 */
using Board.Shapes;
using UnityEngine;

public class AqueductEnvironment : MonoBehaviour
{
    AbstractShape shape;
    [SerializeField] bool isIn;

    void Awake()
    {
        shape = GetComponent<AbstractShape>();
        // Pieces with isIn set start out filled.
        if (shape != null && shape.RefWaterAnim != null)
            shape.RefWaterAnim.startFilled = isIn;
    }

    private void Start()
    {
        GameManager.Instance.GameWinEvent += OnLevelPassed;
        GameManager.Instance.RestartEvent += OnLevelRestart;
        GameManager.Instance.GameLoseEvent += OnLevelLoose;
    }

    private void OnDisable()
    {
        GameManager.Instance.GameWinEvent -= OnLevelPassed;
        GameManager.Instance.RestartEvent -= OnLevelRestart;
        GameManager.Instance.GameLoseEvent -= OnLevelLoose;
    }

    public void OnLevelPassed()
    {
        // Only pieces with isIn false fill on a win.
        if (!isIn)
            shape.waterFilling.Fill();
    }

    public void OnLevelRestart()
    {
        // On restart, pieces with isIn false drain and pieces with isIn true return to filled.
        if (!isIn)
            shape.waterFilling.Drain();
        else
            shape.RefWaterAnim.SetFilled();
    }

    public void OnLevelLoose()
    {
        // A loss drains water only in the LimitedWater game mode.
        if(GameManager.Instance.gameModeManager.GameMode == GameModesEnum.LimitedWater)
            shape.waterFilling.Drain();
    }
}
