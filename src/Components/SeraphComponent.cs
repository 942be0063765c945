using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Marks the Seraph boss.
    /// </summary>
    public struct SeraphComponent : IComponent { }
}
