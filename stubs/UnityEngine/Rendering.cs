// Stand-in for the game engine (UnityEngine): renderers, mesh filters, 3D text, cameras, lights and quality settings; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        // The first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (sharedMaterial != null && sharedMaterial.owner != this)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)", owner = this };
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
        public Mesh additionalVertexStreams;
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        // The first read gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null || sharedMesh.owner != this)
                {
                    sharedMesh = sharedMesh == null ? new Mesh() : sharedMesh.Copy();
                    sharedMesh.owner = this;
                }
                return sharedMesh;
            }
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1
    }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public DepthTextureMode depthTextureMode;

        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindAll(typeof(Camera)))
                {
                    var c = (Camera)o;
                    if (c.isEnabled && c.gameObject.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        float Aspect => (float)Screen.width / Screen.height;

        // x and y from 0 to 1 across the view, z the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Math.PI / 360.0) * p.z;
            return new Vector3(p.x / (2f * h * Aspect) + 0.5f, p.y / (2f * h) + 0.5f, p.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = position.x / Screen.width - 0.5f, y = position.y / Screen.height - 0.5f;
            Quaternion q = transform.rotation;
            if (orthographic)
            {
                Vector3 offset = q * new Vector3(2f * x * orthographicSize * Aspect, 2f * y * orthographicSize, 0f);
                return new Ray(transform.position + offset, q * new Vector3(0f, 0f, 1f));
            }
            float h = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            // The ray starts at the camera's position, while the engine starts a perspective ray
            // on the camera's near clip plane.
            return new Ray(transform.position, q * new Vector3(2f * x * h * Aspect, 2f * y * h, 1f));
        }
    }

    public class Light : Behaviour
    {
        public float shadowStrength = 1f;
    }

    public enum ShadowQuality
    {
        Disable = 0,
        All = 2
    }

    public static class QualitySettings
    {
        public static ShadowQuality shadows = ShadowQuality.All;

        internal static void Reset() => shadows = ShadowQuality.All;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080, where the engine reports the current screen or window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }

    public static class Graphics
    {
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, List<Matrix4x4> matrices)
        {
        }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Does nothing, where the engine merges the given objects' meshes into static batches
        /// under the root.
        /// </summary>
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
        {
        }
    }
}
