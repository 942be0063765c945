using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Marks a won run; its entity exists from the last boss's death until the next run.
    /// </summary>
    public struct VictoryComponent : IComponent { }
}
