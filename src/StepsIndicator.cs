/*
 * Shows the remaining step count in LimitedSteps mode and hides itself otherwise. The starting
 * maximum comes from the level features in generation rooms and from the mode manager elsewhere.
 * Later counts arrive through StepTickEvent.
 */
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class StepsIndicator : Indicator {
    [SerializeField]
    TextMesh counter;

    void Start() {
        base.Start();

        if (GameManager.Instance.gameModeManager.GameMode == GameModesEnum.LimitedSteps) {
            int steps = GameManager.Instance.IsGenerationRoom ? BoardManager.Instance.level.LevelFeatures.StepsNum : GameManager.Instance.gameModeManager.GetMax();
            StepTick(steps, steps);
            GameManager.Instance.gameModeManager.StepTickEvent += StepTick;
        }
        else
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Pulses on every tick where the count differs from max. Negative counts are shown as 0.
    /// </summary>
    private void StepTick(int max, int count) {
        if (max == count)
            ResetCounter();
        if(max!=count)
            Pulse();
        if (count < 0)
            count = 0;
        counter.text = count.ToString();
    }

    void ResetCounter() {

    }
}
