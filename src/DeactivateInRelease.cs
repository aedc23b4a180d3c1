/*
 * Turns its own GameObject off as soon as the component wakes.
 */
using UnityEngine;

public class DeactivateInRelease : MonoBehaviour
{
    private void Awake()
    {
        gameObject.SetActive(false);
    }
}
