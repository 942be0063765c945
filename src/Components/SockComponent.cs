using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Marks a sock enemy.
    /// </summary>
    public struct SockComponent : IComponent { }
}
