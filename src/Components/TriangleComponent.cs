using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Marks the triangle boss, God.
    /// </summary>
    public struct TriangleComponent : IComponent { }
}
