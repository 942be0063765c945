using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Marks the title text of the title menu.
    /// </summary>
    public struct TitleComponent : IComponent { }
}
