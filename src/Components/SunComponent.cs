using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Marks the Sun boss.
    /// </summary>
    public struct SunComponent : IComponent { }
}
