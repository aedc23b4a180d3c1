/*
 * Adapts the water mesh animation to corner modules by choosing the order in which vertex groups
 * fill. A fill from an R90 connector runs the groups from 9,8 down to 1,0, and any other connector
 * type runs them from 0,1 upward. Filling from several connectors runs both ends toward the middle
 * pair 4,5. A drain lowers all ten vertices together as one group.
 */
namespace Water
{
    public class CornerWaterMeshAnim : WaterMeshAnim
    {
        private int[][] vertexGroupsFrom90 = new[]
        {
            new [] {9, 8},
            new [] {7, 6},
            new [] {5, 4},
            new [] {3, 2},
            new [] {1, 0}
        };

        private int[][] vertexGroupsFrom180 = new[]
        {
            new [] {0, 1},
            new [] {2, 3},
            new [] {4, 5},
            new [] {6, 7},
            new [] {8, 9}
        };

        private int[][] vertexGroupsFrom90and180 = new[]
        {
            new [] {0, 1, 8, 9},
            new [] {2, 3, 6, 7},
            new [] {4, 5}
        };

        private int[][] vertexGroupsFlat = new[]
        {
            new [] {0, 1, 2, 3, 4, 5, 6, 7, 8, 9}
        };

        private int[][] vertexPerConnectorCorner = new[]
        {
            new [] {-1},
            new [] {8, 9},
            new [] {0, 1},
            new [] {-1},
        };

        public override void Start()
        {
            base.Start();
            // Assigned after base.Start so that this corner table is the one in use.
            vertexPerConnector = vertexPerConnectorCorner;
        }

        public override void FillFromConnector(ModuleConnector connector, bool slow)
        {
            fillFromCon = connector;
            var vertexGroups = (connector.type == ModuleConnectorType.R90) ? vertexGroupsFrom90 : vertexGroupsFrom180;
            StopOldAndStartCoroutine(Fill(vertexGroups, slow));
        }

        public override void FillFromConnectors(ModuleConnector[] connectors, bool slow)
        {
            StopOldAndStartCoroutine(Fill(vertexGroupsFrom90and180, slow));
        }

        public override void DrainFromConnector(ModuleConnector connector, bool slow)
        {
            // Runs the base drain handling first, then drains all ten vertices together as one
            // group.
            base.DrainFromConnector(connector, slow);
            StopOldAndStartCoroutine(Drain(vertexGroupsFlat, slow));
        }
    }
}
