/*
 * Adapts the water mesh animation to tee modules, whose water has three ends. The bar is a strip of
 * ten vertices from the R270 end (0,1) over the middle pair 4,5 to the R90 end (8,9); the stem runs
 * from the pair 10,11 beside the middle to the R180 end (12,13). A fill from one connector runs its
 * arm up to the middle and then both other arms together. Filling from several connectors runs
 * their arms together toward the middle and then on into the rest. A drain lowers all fourteen
 * vertices together as one group.
 */
using System.Collections.Generic;
using System.Linq;

namespace Water
{
    public class TeeWaterMeshAnim : WaterMeshAnim
    {
        private int[][] vertexGroupsFrom90 = new[]
        {
            new [] {8, 9},
            new [] {6, 7},
            new [] {4, 5},
            new [] {2, 3, 10, 11},
            new [] {0, 1, 12, 13}
        };

        private int[][] vertexGroupsFrom180 = new[]
        {
            new [] {12, 13},
            new [] {10, 11},
            new [] {4, 5},
            new [] {2, 3, 6, 7},
            new [] {0, 1, 8, 9}
        };

        private int[][] vertexGroupsFrom270 = new[]
        {
            new [] {0, 1},
            new [] {2, 3},
            new [] {4, 5},
            new [] {6, 7, 10, 11},
            new [] {8, 9, 12, 13}
        };

        private int[][] vertexGroupsFlat = new[]
        {
            new [] {0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13}
        };

        private int[][] vertexPerConnectorTee = new[]
        {
            new [] {-1},
            new [] {8, 9},
            new [] {12, 13},
            new [] {0, 1},
        };

        public override void Start()
        {
            base.Start();
            // Assigned after base.Start so that this tee table is the one in use.
            vertexPerConnector = vertexPerConnectorTee;
        }

        private int[][] GetVertexGroups(ModuleConnectorType type)
        {
            switch (type)
            {
                case ModuleConnectorType.R90:
                    return vertexGroupsFrom90;
                case ModuleConnectorType.R180:
                    return vertexGroupsFrom180;
                default:
                    return vertexGroupsFrom270;
            }
        }

        public override void FillFromConnector(ModuleConnector connector, bool slow)
        {
            fillFromCon = connector;
            StopOldAndStartCoroutine(Fill(GetVertexGroups(connector.type), slow));
        }

        /// <summary>
        /// Step k joins step k of every connector's own order, less the vertices an earlier step
        /// already holds; a step left empty is dropped, since Fill never gets past an empty group.
        /// </summary>
        public override void FillFromConnectors(ModuleConnector[] connectors, bool slow)
        {
            List<int[]> vertexGroups = new List<int[]>();
            List<int> used = new List<int>();
            for (int k = 0; k < vertexGroupsFrom90.Length; k++)
            {
                int[] group = connectors.SelectMany(c => GetVertexGroups(c.type)[k]).Distinct().Except(used).ToArray();
                if (group.Length > 0)
                {
                    vertexGroups.Add(group);
                    used.AddRange(group);
                }
            }
            StopOldAndStartCoroutine(Fill(vertexGroups.ToArray(), slow));
        }

        public override void DrainFromConnector(ModuleConnector connector, bool slow)
        {
            base.DrainFromConnector(connector, slow);
            StopOldAndStartCoroutine(Drain(vertexGroupsFlat, slow));
        }
    }
}
