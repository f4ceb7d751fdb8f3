using CyvoVia.Gourmania.View.Common;

namespace CyvoVia.Gourmania.View.Area
{
    public interface IAreaFairView : ISceneView
    {
    }
}
