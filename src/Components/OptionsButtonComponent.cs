using Encompass;

namespace Shmup.Components
{
    /// <summary>
    /// Marks the OPTIONS button of the title menu.
    /// </summary>
    public struct OptionsButtonComponent : IComponent { }
}
