using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using VoxelBusters.DesignPatterns;
using Random = UnityEngine.Random;

namespace Water
{
	/// <summary>
	/// Base for water meshes that rise and fall per vertex group; subclasses choose the groups and
	/// start Fill or Drain through StopOldAndStartCoroutine.
	/// </summary>
	public abstract class WaterMeshAnim : MonoBehaviour
	{
		[NonSerialized]
		public Vector3[] vertices;

		[NonSerialized]
		public Color[] vertexColors;

		[NonSerialized]
		public Mesh mesh;

		public IEnumerator coroutine;

		private int [][] vertexGroups;

		/// <summary>
		/// Indexed by connector; entry [0] is the vertex read as that connector's water level, and
		/// -1 there means the connector has no vertex.
		/// </summary>
		[NonSerialized]
		public int [][] vertexPerConnector;
		// Первая  - это номер коннектора
		// Все  1, 2, 0 ...  длина массива - это все вершины которые совпадают для одного коннектора

		public ModuleConnector[] moduleConnectors;
		protected ModuleConnector fillFromCon;

		private WaterFillingAnimationsEventsHandler eventsHandler;

		public bool debug;

        [NonSerialized] public bool startFilled;

		// доступ к значению уровня воды в нужном коннекторе
		public float[] waterLevelPerConnector = new float[4];

		public abstract void FillFromConnector(ModuleConnector connector, bool slow);

		public abstract void FillFromConnectors(ModuleConnector[] connectors, bool slow);

		public event ConnectorFilledDelegate ConnectorFilledEvent;
		public delegate void ConnectorFilledDelegate(ModuleConnector connector, float waterLevelOnConnector);

		public delegate void ConnectorDrainedDelegate(ModuleConnector connector, float waterLevelOnConnector);

        public virtual void Start()
		{
			mesh = GetComponent<MeshFilter>().mesh;
			mesh.MarkDynamic();

			// Reallocated on every Start, so any levels written before Start are dropped.
			waterLevelPerConnector = new float[4];

            eventsHandler = GetComponent<WaterFillingAnimationsEventsHandler> ();

            if (startFilled)
            {
                SetFilled();
            }
        }

		/// <summary>
		/// Only one fill or drain runs at a time; the old one is stopped before the new one begins.
		/// </summary>
		public void StopOldAndStartCoroutine(IEnumerator c)
		{
			if (debug)
			{
				Debug.Log("StopOldAndStartCoroutine");
			}

			if (coroutine != null)
			{
				StopCoroutine(coroutine);
				// если анимация слива не закончена и оригинальная анимация драйна прервалась - такой дрен и останется незавершенным
				// если убирают гидромодуль, не дожидаюсь слива, то и дрэн оставляем таким, как есть (вообще отсоединяясь от базового гидромодуля),
				// поэтому в этом случае не вызываем
				if (eventsHandler.lastAnim.Equals("WaterOut"))
				{
					ApplyDrainFinal();
				}
				eventsHandler.Interruption();
            }
            
            coroutine = c;
			StartCoroutine(coroutine);
        }
		
		public virtual void DrainFromConnector(ModuleConnector connector, bool slow)
		{}

		/// <summary>
		/// Raises vertex groups in order; a group starts rising once the group before it averages
		/// above yAt25pFill, and the loop ends when every vertex has reached yAtFullFilled.
		/// </summary>
		public IEnumerator Fill(int[][] pVertexGroup, bool slow)
		{
			eventsHandler.AnimStart("WaterIn");

			if (debug)
			{
				Debug.Log(GetInstanceID() + ", Fill, slow = " + slow + "  pVertexGroup = " + pVertexGroup[0].Length);
			}

			vertexGroups = pVertexGroup;
			vertices = mesh.vertices;
			vertexColors = mesh.colors;
			int verticesFilled = 0;

			// чтобы первый цикл сделал только группу вершин 0 (1-ю) и остальные 
			int incrementGroups = 0;
			int groupsToIncrementCount = 1;

			float yAtFullFilled = Style.Instance.style.yAtFullFilled;
			float yAt25pFill = Style.Instance.style.yAt25pFill;
			float yBecomeVisible = Style.Instance.style.yBecomeVisible;
			float speedIn = 0.1f * Style.Instance.style.speedIn;

			ConnectionManager connectionManager = ConnectionManager.Instance;
			// -1 means the vertex is not tied to a joined connector.
			int[] connectorsPerVertex = new int[vertices.Length];
			for (int i = 0; i < connectorsPerVertex.Length; ++i)
			{
				connectorsPerVertex[i] = -1;
			}

			// установка начального уровня вертексов первой группы
			for (int j = 0; j < vertexGroups[0].Length; ++j)
			{
				float yAtConnectors = 0f;

				for (int c = 0; c < vertexPerConnector.Length; ++c)
				{
					// если первый вертекс в vertexPerConnector является одним из вертексов группы  
					if (vertexPerConnector[c].Contains(vertexGroups[0][j]))
					{
						// установка для детекта вертекса в дальнейшем как имеющего привязку к коннектору

						connectorsPerVertex[vertexGroups[0][j]] = c;

						float connectorY = connectionManager.GetYAtSameConnector(moduleConnectors[c]);
						// -1 from GetYAtSameConnector means a free connector; the vertex is marked
						// -1 so it starts at zero like an unlinked one.
						if (connectorY == -1)
						{
							// помечаю -1 только одну вершину, совпадающую с единственным свободным коннектором, чтобы установить ей 0 высоту воды 
							connectorsPerVertex[vertexGroups[0][j]] = (int)connectorY;
							break;
						}

						yAtConnectors = connectorY;
						break;
					}
				}
				// Example: a neighbour level of 0.5 with yAtFullFilled 2 starts this vertex at 1.
				vertices[vertexGroups[0][j]].y = yAtConnectors * yAtFullFilled;
				vertexColors[vertexGroups[0][j]].a = CalcWaterAlpha(vertices[vertexGroups[0][j]].y);
			}

			// всем остальным группам высота не задается 
			// заполняем вершины каждой группы уже с учетом их связи с коннекторами

			bool firstLoop = true;
			// Never ends if a group is never reached or never fills, since only vertices that
			// reach full height are counted.
			while (verticesFilled < vertices.Length)
            {
				verticesFilled = 0;
				float yToAdd = speedIn * Time.smoothDeltaTime;

				// при первом фрейме не отрабатывает, потому что в нем задают высоты вершин, относящихся к состыкованнным коннекторам 
				// касается только группы 0, поэтому она должна быть первой, чтобы ей не присваивали yToAdd дважды
				if (!firstLoop || slow)
				{
					for (incrementGroups = 0; incrementGroups < groupsToIncrementCount; ++incrementGroups)
					{
						float averageY = 0f;

						for (int i = 0; i < vertexGroups[incrementGroups].Length; ++i)
						{
							// если вершина из первой группы, и привязана к стыкуемому коннектору - ей сразу присвоен определенный yAtSameConnector 
							// ,по скольку у нее нету вершин-соседей связанных с коннектором, и вершины из других групп не смогут набрать воды, пока данная вершина не будет приливать соседствующие вершины
							if (vertices[vertexGroups[incrementGroups][i]].y < yAtFullFilled)
							{
								// The first two groups rise 1.5 times faster on a fast fill.
								vertices[vertexGroups[incrementGroups][i]].y += incrementGroups < 2 && !slow ? yToAdd * 1.5f : yToAdd;

								// если есть привязка вершины к коннектору, при этом вершина входит в нулевую группу, в которой все добавляемые значения = yAtFullFilled 
								// то не допускаем добавления высоты этой вершины, чтобы при смыкании труб уровень воды не прыгал вниз
								if (incrementGroups == 0 && connectorsPerVertex[vertexGroups[0][i]] != -1 && !slow)
								{
									float y = connectionManager.GetYAtSameConnector(moduleConnectors[connectorsPerVertex[vertexGroups[0][i]]]);
									vertices[vertexGroups[incrementGroups][i]].y = y * yAtFullFilled;
								}
								
								vertexColors[vertexGroups[incrementGroups][i]].a = CalcWaterAlpha(vertices[vertexGroups[incrementGroups][i]].y);

							}

							// условие увеличения группы
							averageY += vertices[vertexGroups[incrementGroups][i]].y;
							if (i == vertexGroups[incrementGroups].Length - 1)
							{
								// группу с данным node демаркативно можно назвать bowl
								averageY /= vertexGroups[incrementGroups].Length;

								// если заполняется 25% позиции последней вершины группы - следующая группа увеличивается, в противном же случае остается старая группа
								if (averageY > yAt25pFill) groupsToIncrementCount = incrementGroups + 2 > vertexGroups.GetLength(0) ? vertexGroups.GetLength(0) : (incrementGroups+2);
							}
							
							if (vertices[vertexGroups[incrementGroups][i]].y >= yAtFullFilled)
							{
                                vertices[vertexGroups[incrementGroups][i]].y = yAtFullFilled;
                                vertexColors[vertexGroups[incrementGroups][i]].a = CalcWaterAlpha(vertices[vertexGroups[incrementGroups][i]].y);

                                ++verticesFilled; // счетчик, чтобы заполняющие IEnumereator были прерваны, когда все вершины заролнены водой
							}
							
						}
					}
				} else
				{
					firstLoop = false;
				}
				
				mesh.vertices = vertices;
				mesh.colors = vertexColors;
				yield return null;

				// присваиваю значения водяных вершин коннекторам, извне которого можно узнать используя обычный GetWaterLevel
				for (int c = 0; c < vertexPerConnector.Length; ++c)
				{
                    if (vertexPerConnector[c][0] != -1)
					{
						waterLevelPerConnector[c] = vertices[vertexPerConnector[c][0]].y / yAtFullFilled;

						// Fires every frame while the level is above yBecomeVisible, not only
						// once, and never for connectors whose vertex is in group 0.
						if (!vertexGroups[0].Contains(vertexPerConnector[c][0]) && vertices[vertexPerConnector[c][0]].y > yBecomeVisible && ConnectorFilledEvent != null)
						{
							ConnectorFilledEvent(moduleConnectors[c], waterLevelPerConnector[c]);
						}
					}
				}
            }

			eventsHandler.AnimEnd("WaterIn");
		}

		/// <summary>
		/// Lowers every open group until no vertex is above zero; only group 0 ever drains, because
		/// groupsToIncrementCount stays 1.
		/// </summary>
		public IEnumerator Drain(int[][] pVertexGroup, bool slow)
		{
			eventsHandler.AnimStart("WaterOut");

			vertexGroups = pVertexGroup;
			vertexColors = mesh.colors;
			vertices = mesh.vertices;

			// Starts nonzero so the loop runs at least once.
			int verticesDrain = vertexGroups.Length;
			float yAtFullFilled = Style.Instance.style.yAtFullFilled;
			float speedIn = -0.1f * Style.Instance.style.speedIn;

			// чтобы первый цикл сделал только группу вершин 0 (1-ю) и остальные 
			int incrementGroups = 0;
			int groupsToIncrementCount = 1;

			while (verticesDrain != 0)
            {
                float yToAdd = speedIn * Time.smoothDeltaTime;

				verticesDrain = 0;

				for (incrementGroups = 0; incrementGroups < groupsToIncrementCount; ++incrementGroups)
				{
					for (int i = 0; i < vertexGroups[incrementGroups].Length; ++i)
					{
						if (vertices[vertexGroups[incrementGroups][i]].y > 0)
						{
							vertices[vertexGroups[incrementGroups][i]].y += yToAdd;
							vertexColors[vertexGroups[incrementGroups][i]].a = CalcWaterAlpha(vertices[vertexGroups[incrementGroups][i]].y);
							++verticesDrain;
						}
                        else
                        {
							vertices[vertexGroups[incrementGroups][i]].y = 0f;
                        }
					}
				}

				// присваиваю значения водяных вершин коннекторам, извне которого можно узнать используя обычный GetWaterLevel
				for (int c = 0; c < vertexPerConnector.Length; ++c)
				{
					if (vertexPerConnector[c][0] != -1)
					{
						waterLevelPerConnector[c] = vertices[vertexPerConnector[c][0]].y / yAtFullFilled;
					}
				}

				mesh.vertices = vertices;
				mesh.colors = vertexColors;
				yield return null;
			}

			ApplyDrainFinal();
			eventsHandler.AnimEnd("WaterOut");
		}


		/// <summary>
		/// Sets the level of every connector and every group vertex to zero at once, and writes the
		/// mesh back so that groups the drain did not lower are emptied too.
		/// </summary>
		private void ApplyDrainFinal()
        {
			// присваиваю значения водяных вершин коннекторам, извне которого можно узнать используя обычный GetWaterLevel
			for (int c = 0; c < vertexPerConnector.Length; ++c)
			{
				if (vertexPerConnector[c][0] != -1)
				{
					waterLevelPerConnector[c] = 0f;
				}
			}
			

			// Walks all groups as one flat list: i moves through a group, then resets to 0 as gr
			// moves on.
			for (int gr = 0, i = 0; gr < vertexGroups.Length; )
			{
				vertices[vertexGroups[gr][i]].y = 0f;
				vertexColors[vertexGroups[gr][i]].a = CalcWaterAlpha(0f);

				if (i == vertexGroups[gr].Length - 1)
				{
					i = -1;
				}
				else
				{
					--gr;
				}
				++gr;
				++i;
			}

			mesh.vertices = vertices;
			mesh.colors = vertexColors;
		}

		//  ---------------  анимация заполнения вертексов по порядку ---------

		IEnumerator FillInVerticeOrder()
		{
			vertices = mesh.vertices;


			int i = 0;
			while (i < vertices.Length)
			{
				float yToAdd = Style.Instance.style.speedOut * Time.smoothDeltaTime;

				vertices[i].y += yToAdd;
				// Vertices are raised in pairs, so an odd vertex count would read past the array.
				vertices[i + 1].y += yToAdd;

				if (vertices[i].y >= Style.Instance.style.yAtFullFilled) i += 2;

				mesh.vertices = vertices;
				yield return null;
			}
		}



		// заполняет вершины так, как будто вода полная, мгновенно
		public void SetFilled()
		{
			MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
			if (meshRenderer != null) meshRenderer.enabled = true;

			vertices = mesh.vertices;
            vertexColors = mesh.colors;

            for (int i = 0; i < vertices.Length; ++i)
            {
                vertices[i].y = Style.Instance.style.yAtFullFilled;
                vertexColors[i].a = 1f;
            }

            mesh.vertices = vertices;
            mesh.colors = vertexColors;
        }




        // ------ помошники ------
        public ModuleConnectorType[] GetConnectorsTypes(ModuleConnector[] connectors)
        {
			ModuleConnectorType[] connectorTypes = new ModuleConnectorType[connectors.Length];
			for (int i = 0; i < connectors.Length; ++i)
            {
				connectorTypes[i] = connectors[i].type;
            }
			return connectorTypes;
        }

        /// <summary>
        /// Maps yBecomeVisible to 0 and yAtFullFilled to 1; it is not clamped, so heights below the
        /// visible level give a negative alpha.
        /// </summary>
        private float CalcWaterAlpha(float vertexY)
        {
			return (vertexY - Style.Instance.style.yBecomeVisible) / (Style.Instance.style.yAtFullFilled - Style.Instance.style.yBecomeVisible);
        }

		public float GetWaterLevelForConnector(int connectorIndex)
        {
			// Reads the live vertex; it throws if the connector's entry is -1 or vertices has not
			// been set yet.
			return vertices[vertexPerConnector[connectorIndex][0]].y / Style.Instance.style.yAtFullFilled;
        }


		//debug
		private void OnDrawGizmos()
		{
			// Labels each vertex with its index; vertices at the same position share one label,
			// such as "3 v 7".
			if (debug && GetComponent<MeshFilter>() != null)
			{
				vertices = GetComponent<MeshFilter>().sharedMesh.vertices;
				Vector3[] v = new Vector3[vertices.Length];
				string[] indexSpheres = new string[vertices.Length];

				for (int i = 0; i < vertices.Length; ++i)
				{
					indexSpheres[i] = "" + i;
					Vector3 vertexPos = transform.position + vertices[i];
					// избегают наложения цифр, которые с дистанции вообще не видны из-за того, что спайн перекрывает их
					for (int j = 0; j < i; ++j)
					{
						if (v[j] == vertexPos)
						{
							indexSpheres[i] = indexSpheres[j] + " v " + i;
							indexSpheres[j] = "";
						}
					}
					v[i] = vertexPos;
				}

				// sceletons
				for (int i = 0; i < vertices.Length; ++i)
				{
					TextGizmo.Draw(v[i], indexSpheres[i]);
				}
			}
		}
	}
}
