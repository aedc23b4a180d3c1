/*
 * Instantiates the prefab once at start as a child, using the prefab's rotation.
 */
using UnityEngine;

public class PrefabSpawner : MonoBehaviour
{
    [SerializeField] GameObject prefab;
    void Start()
    {
        Instantiate(prefab, transform.position,prefab.transform.rotation,transform);
    }
}
