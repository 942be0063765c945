using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Marks a buskin enemy.
    /// </summary>
    public struct BuskinComponent : IComponent { }
}
