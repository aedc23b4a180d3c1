// Stand-in for the game engine (UnityEngine): colliders and ray casts; there are no shapes, so a ray hits nothing.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            float m = direction.magnitude;
            this.origin = origin;
            this.direction = m > 1e-5f ? direction / m : direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider => null;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return false;
        }

        /// <summary>
        /// layerMask is ignored here, unlike the engine, which tests only colliders on the masked
        /// layers.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Raycast(ray, out hitInfo, maxDistance);
    }
}
