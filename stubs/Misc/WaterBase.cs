// Stand-in for the engine's Standard Assets water (UnityStandardAssets.Water.WaterBase): the component Displace requires.
using UnityEngine;

namespace UnityStandardAssets.Water
{
    public class WaterBase : MonoBehaviour
    {
    }
}
