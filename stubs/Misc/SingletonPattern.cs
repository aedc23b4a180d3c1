// Stand-in for the VoxelBusters plugin's SingletonPattern<T>: the scene's T, or a new object holding one.
using UnityEngine;

namespace VoxelBusters.DesignPatterns
{
    public class SingletonPattern<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        // A destroyed instance compares equal to null, so it counts as none.
        public static T Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<T>();
                if (instance == null) instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return instance;
            }
        }
    }
}
