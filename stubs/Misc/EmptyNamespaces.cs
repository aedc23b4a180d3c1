// Stand-in for plugins whose namespaces src/ imports but of which it uses nothing (VoxelBusters, flow_api, SWS, EZ_Pooling, PyroParticles).
namespace VoxelBusters.NativePlugins
{
}

namespace VoxelBusters.AssetStoreProductUtility
{
}

namespace flow_api
{
}

namespace SWS
{
}

namespace EZ_Pooling
{
}

namespace DigitalRuby.PyroParticles
{
}
