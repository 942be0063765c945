using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Marks the Death boss.
    /// </summary>
    public struct DeathComponent : IComponent { }
}
