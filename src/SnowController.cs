/*
 * Starts the snow particles at scene start when the current season is Winter or Christmas.
 */
using UnityEngine;

public class SnowController : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem snow;

    void Start()
    {
        if (SeasonsManager.Instance.Season == Seasons.Winter || SeasonsManager.Instance.Season == Seasons.Christmas)
        {
            snow.Play();
        }
    }
}
