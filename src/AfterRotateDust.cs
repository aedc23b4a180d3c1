/*
 * Plays a dust particle burst under a shape when its rotation finishes. In Winter or Christmas
 * seasons the particles start white instead of their inspector colour.
 */
using VoxelBusters.DesignPatterns;

using UnityEngine;

public class AfterRotateDust : MonoBehaviour
{
    [SerializeField] private ParticleSystem ps;

    private void Awake()
    {
        if(ps == null)
        {
            ps = GetComponent<ParticleSystem>();
        }

        if(SeasonsManager.Instance.Season == Seasons.Winter || SeasonsManager.Instance.Season == Seasons.Christmas)
        {
            ParticleSystem.MainModule main = ps.main;
            main.startColor = new ParticleSystem.MinMaxGradient(Color.white, Color.white);
        }
    }


    public void OnRotateFinish(Shape shape)
    {
        // Takes only x and z from the shape and keeps this object's own height.
        transform.position = new Vector3(shape.transform.position.x, transform.position.y, shape.transform.position.z);
        ps.Play();
    }
}
