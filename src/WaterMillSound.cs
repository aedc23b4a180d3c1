/*
 * Starts the looping water mill sound when the object starts, except in generation rooms.
 */
using UnityEngine;

public class WaterMillSound : MonoBehaviour
{
    void Start()
    {
        if (!GameManager.Instance.IsGenerationRoom)
        {
            SoundManager.Instance.PlaySound(AudioClipEnum.WaterMill);
        }
    }
}
