/*
 * Keeps a serialized mesh assigned as the MeshRenderer's additionalVertexStreams. It is applied at
 * Start, including in edit mode, and whenever SetAdditionalVertexStreamsMesh is called.
 */
using UnityEngine;

namespace Polybrush
{
	/// <summary>
	/// Applies a mesh to this object's MeshRenderer as additional vertex streams.
	/// </summary>
	[ExecuteInEditMode]
	public class z_AdditionalVertexStreams : MonoBehaviour
	{
		public Mesh m_AdditionalVertexStreamMesh;
		MeshRenderer _meshRenderer;

		MeshRenderer meshRenderer
		{
			get
			{
				// Fetches the renderer lazily and caches it. Unity's null check also fetches it
				// again if the cached renderer was destroyed.
				if (_meshRenderer == null)
				{
					_meshRenderer = gameObject.GetComponent<MeshRenderer>();
				}

				return _meshRenderer;
			}
		}

		void Start()
		{
			SetAdditionalVertexStreamsMesh(m_AdditionalVertexStreamMesh);
		}

		/// <summary>
		/// Apply the specified mesh reference to this MeshRenderer as an additional vertex stream.
		/// </summary>
		/// <param name="mesh"></param>
		public void SetAdditionalVertexStreamsMesh(Mesh mesh)
		{
			m_AdditionalVertexStreamMesh = mesh;
			meshRenderer.additionalVertexStreams = mesh;
		}
	}
}
