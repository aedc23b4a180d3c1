/*
 * Spawns a sign marking the level's limited mode as a child of this object at start. LimitedSteps
 * gets the steps sign and LimitedWater gets the water sign; any other mode gets no sign. The mode
 * comes from the level's features in the generation room and from the game mode manager otherwise.
 */
using UnityEngine;

public class GameModeSigns : MonoBehaviour
{
    [SerializeField] private GameObject stepsSignPrefab, waterSignPrefab;

    private void Start()
    {
        InstantiatePrefab();
    }

    private void InstantiatePrefab()
    {
        // If either manager instance is missing, no sign is spawned.
        if(GameManager.Instance != null && BoardManager.Instance != null)
        {
            var mode = GameManager.Instance.IsGenerationRoom ? BoardManager.Instance.level.LevelFeatures.GameMode : GameManager.Instance.gameModeManager.GameMode;
            switch (mode)
            {
                case GameModesEnum.LimitedSteps:
                    // Uses the prefab's own rotation, not this object's, while parenting the sign
                    // to this object.
                    Instantiate(stepsSignPrefab, transform.position, stepsSignPrefab.transform.rotation, transform);
                    break;
                case GameModesEnum.LimitedWater:
                    Instantiate(waterSignPrefab, transform.position, waterSignPrefab.transform.rotation, transform);
                    break;
            }
        }
    }

    private void OnDisable()
    {
        if(LevelLoader.Instance != null)
        {
            LevelLoader.Instance.LevelSceneLoadedEvent -= InstantiatePrefab;
        }
    }
}
