/*
 * Forwards a UI click to the level loader's return-to-menu call.
 */
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.DesignPatterns;

public class GameUI : MonoBehaviour
{
    public void OnClickBackToMesh()
    {
        LevelLoader.Instance.BackToMenu();
    }
}
