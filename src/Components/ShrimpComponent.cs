using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Marks the Giant Shrimp boss.
    /// </summary>
    public struct ShrimpComponent : IComponent { }
}
