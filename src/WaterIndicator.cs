/*
 * Shows remaining water in LimitedWater mode as a bar scaled along z, and hides itself otherwise.
 * Start reads the maximum and subscribes to WaterTickEvent for later updates.
 */
using UnityEngine;

public class WaterIndicator : Indicator {
    [SerializeField]
    Transform waterIndicator;
    Vector3 scale;
    int prevTick;
    void Start() {
        base.Start();
        if (GameManager.Instance.gameModeManager.GameMode == GameModesEnum.LimitedWater) {
            scale = waterIndicator.localScale;
            int water = GameManager.Instance.IsGenerationRoom ? BoardManager.Instance.level.LevelFeatures.WaterNum : GameManager.Instance.gameModeManager.GetMax();
            WaterTick(water, water);
            GameManager.Instance.gameModeManager.WaterTickEvent += WaterTick;
        }
        else
            gameObject.SetActive(false);

    }

    private void WaterTick(int max, int count) {
        if (max == count)
            ResetCounter();
        // Pulses only when the count differs from both max and the previous tick, so repeated
        // equal ticks stay quiet.
        if (max != count && count!= prevTick)
            Pulse();
        prevTick = count;
        if (count >= 0) {
            // The fraction left sets the z scale. For example, 3 of 6 gives 0.5, while x and y
            // keep the scale read at Start.
            scale.z = (float)count / max;
            waterIndicator.localScale = scale;
        }
    }
    void ResetCounter() {
        scale.z = 1;
    }
}
